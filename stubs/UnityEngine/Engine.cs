// Stand-in for the Unity engine: the host's side. The host program (example/) starts a scene and
// runs frames; each frame sends the script messages in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The fixed frame step in seconds.</summary>
        public static float Step = 1f / 30f;
        /// <summary>Receives what scripts print, the addresses OpenURL opens and the scene loads.</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>The scene builders by scene name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool QuitRequested;
        public static int FrameCount;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingLevel;
        private static int building;

        public static void Start(string firstScene)
        {
            foreach (GameObject go in objects.ToList()) go.destroyed = true;
            objects.Clear();
            QuitRequested = false;
            LoadNow(firstScene);
        }

        public static void Frame()
        {
            WWW.CompletePending();
            Time.time += Step * Time.timeScale;
            Input.NewFrame();
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.awoken && !b.started && b.enabled).ToList())
            {
                mb.started = true;
                Call(mb, "Start", null);
            }
            // FixedUpdate runs exactly once per frame here, where Unity runs it zero or more times
            // a frame to keep a fixed physics rate.
            Broadcast("FixedUpdate");
            Contacts.NextFrame();
            UnityEngine.Mouse.Process();
            Broadcast("Update");
            Routine.Tick();
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once per script per frame here; Unity calls it several times a frame,
            // once for each GUI event such as layout, repaint and input.
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.started && b.enabled && FindMessage(b.GetType(), "OnGUI") != null).ToList())
            {
                GUI.BeginOnGUI();
                Call(mb, "OnGUI", null);
            }
            GUI.EndFrame();
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingLevel != null) LoadNow(pendingLevel);
            FrameCount++;
        }

        /// <summary>Sends a message to every object, as losing focus or quitting does.</summary>
        public static void SendToAll(string message, object arg = null)
        {
            foreach (GameObject go in SceneObjects().ToList()) Send(go, message, arg);
        }

        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>Marks a hierarchy as a prefab: out of the scene until Instantiate copies it.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.IsPrefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        /// <summary>Live, active objects of the scene (not prefabs), in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => !go.destroyed && go.activeInHierarchy).ToList();
        }

        public static void Send(GameObject go, string message, object arg = null)
        {
            if (!go) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Call(mb, message, arg);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null);
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                messages[(type, name)] = m;
            }
            return m;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, message, null);
        }

        internal static void Call(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m == null) return;
            object result = Guard(() => m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
            if (result is IEnumerator routine) Routine.Start(mb, routine, null);
        }

        /// <summary>Runs script code; an exception is printed and the frame goes on, as in the engine.</summary>
        internal static object Guard(Func<object> run)
        {
            try { return run(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Out.WriteLine(inner.GetType().Name + ": " + inner.Message + " " + inner.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
                return null;
            }
        }

        /// <summary>Awake for the scripts of an active hierarchy that have not had it; deferred while a scene or copy is built.</summary>
        internal static void AwakeAll(GameObject root)
        {
            if (building > 0 || root.IsPrefab || !root.activeInHierarchy) return;
            foreach (MonoBehaviour mb in root.components.OfType<MonoBehaviour>().ToList())
                if (!mb.awoken && !mb.destroyed)
                {
                    mb.awoken = true;
                    Call(mb, "Awake", null);
                }
            foreach (Transform child in root.transform.children.ToList()) AwakeAll(child.gameObject);
        }

        internal static void RequestLoad(string level) { pendingLevel = level; }

        private static void LoadNow(string level)
        {
            pendingLevel = null;
            foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad).ToList())
                DestroyNow(go);
            Application.loadedLevelName = level;
            Out.WriteLine("[scene " + level + "]");
            int first = objects.Count;
            building++;
            try { Scenes[level](); }
            finally { building--; }
            // No OnLevelWasLoaded message follows the load here, which Unity sends to the scene's
            // objects after a level is loaded.
            foreach (GameObject go in objects.Skip(first).Where(o => o.transform.parent == null).ToList()) AwakeAll(go);
        }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
                c.go.components.Remove(c);
            }
            o.destroyed = true;
        }

        /// <summary>Instantiate: assets are duplicated; objects and components copy their whole hierarchy.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.Duplicate();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject clone;
            try
            {
                clone = CopyHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = position ?? source.transform.position;
                clone.transform.localRotation = rotation ?? source.transform.rotation;
                foreach (Object c in map.Values) Remap(c, map);
            }
            finally { building--; }
            AwakeAll(clone);
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component cc = c.CloneComponent();
                cc.go = copy;
                cc.destroyed = false;
                if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; mb.routines.Clear(); }
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.Where(c => !c.destroyed))
                CopyHierarchy(child.gameObject, map).transform.SetParentLocal(copy.transform);
            return copy;
        }

        // References into the copied hierarchy point at the copies afterwards, as in the engine.
        private static void Remap(Object target, Dictionary<Object, Object> map)
        {
            if (target is Transform || target is GameObject) return;
            for (Type t = target.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(target);
                    // Only fields that hold an Object or an array of Object are redirected here;
                    // Unity's serialization also redirects references kept in serialized lists.
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(target, mapped);
                    else if (v is Object[] array)
                        for (int i = 0; i < array.Length; i++)
                            if ((object)array[i] != null && map.TryGetValue(array[i], out Object m2)) array[i] = m2;
                }
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The name of a transform's child, for the host's listing.</summary>
        public static string ChildName(Transform t, int index) { return t.GetChild(index).gameObject.name; }
    }
}
