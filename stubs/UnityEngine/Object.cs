// Stand-in for the Unity engine (not the real engine): only the members the game's scripts call,
// with plain behaviour that lets them run under the host program in example/.
using System;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;
        internal bool keepOnLoad;

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
            set { if (this is Component c && (object)c.go != null) c.go.name = value; else objectName = value ?? ""; }
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj) { if (obj) Engine.QueueDestroy(obj); }

        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.Root().gameObject.keepOnLoad = true;
        }

        /// <summary>Copy made by Instantiate for assets; arrays that must not be shared are copied by overrides.</summary>
        protected internal virtual Object Duplicate() { return (Object)MemberwiseClone(); }

        // Like the engine's: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    /// <summary>Thrown when a destroyed object is still used.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
