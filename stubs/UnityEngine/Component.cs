// Stand-in for the Unity engine: components, behaviours and scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return (object)go == null ? null : go.transform; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return (T)go.GetComponent(typeof(T)); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        /// <summary>The copy that Instantiate puts on the new object.</summary>
        protected internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Unity sends this to its log as Debug.Log does; here it only goes to Engine.Out.
        /// </summary>
        public static void print(object message) { Engine.Out.WriteLine(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Routine.Start(this, routine, null); }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Routine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMessage(GetType(), methodName);
            return m == null ? null : Routine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Routine r in routines)
                if (r.name == methodName) r.done = true;
        }

        // A script is copied the way the engine serializes it: a fresh instance (its constructor
        // and field initializers run) that takes the public fields of the original.
        protected internal override Component CloneComponent()
        {
            MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType == typeof(UnityScript.Lang.Array) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object v = f.GetValue(this);
                    // Arrays are copied one level deep, and other values, lists and plain objects
                    // included, are shared with the original, where Unity's serialization gives
                    // the copy its own lists and serializable objects.
                    f.SetValue(copy, v is System.Array a ? a.Clone() : v);
                }
            copy.enabled = enabled;
            return copy;
        }
    }
}
