// Stand-in for the Unity player loop. EngineHost is the one public class that only the engine's
// part (start/ and tests) uses: run a frame, set input, register assets, set the data path.
// Engine (internal) keeps the live objects and sends the messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_DataPath;

        /// <summary>Where Debug and the stand-ins log, one line each.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        internal static void Write(string line) { Output.WriteLine(line); }

        /// <summary>Objects made until EndScene get their fields before Awake and OnEnable.</summary>
        public static void BeginScene() { Engine.s_SceneLoading = true; }

        public static void EndScene()
        {
            Engine.s_SceneLoading = false;
            List<GameObject> pending = Engine.s_Objects.FindAll(g => g.m_Pending);
            pending.ForEach(g => g.m_Pending = false);
            foreach (GameObject g in pending)
                foreach (Component c in g.m_Components.ToArray()) Engine.SyncComponent(c);
        }

        /// <summary>Resources.Load(path) returns the asset; a GameObject becomes a prefab template.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            Resources.s_Assets[path] = asset;
            if (asset is GameObject go)
            {
                go.m_Template = true;
                Engine.SyncTree(go);
            }
        }

        /// <summary>A prefab under construction: nothing added to it or its children runs messages.</summary>
        public static GameObject NewTemplate(string name) => new GameObject(name) { m_Template = true };

        /// <summary>Application.persistentDataPath; setting it reloads PlayerPrefs from there.</summary>
        public static string DataPath
        {
            get => s_DataPath ?? Path.Combine(AppContext.BaseDirectory, "data");
            set { Directory.CreateDirectory(s_DataPath = value); PlayerPrefs.Load(); }
        }

        /// <summary>Where Resources.Load reads TextAssets.</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>One frame: Start, FixedUpdate and bodies, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        /// <summary>Mouse button 0 (and touch 0); a change shows as Down or Up for one frame.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.s_Down |= pressed && !Input.s_Pressed;
            Input.s_Up |= !pressed && Input.s_Pressed;
            Input.s_Pressed = pressed;
            Input.s_Mouse = position;
        }

        /// <summary>GetKeyDown is true during the next frame only.</summary>
        public static void PressKey(KeyCode key) { Input.s_Keys.Add(key); }

        /// <summary>Sends e.g. OnApplicationPause(true) to every active script.</summary>
        public static void SendApplicationMessage(string message, bool value)
        {
            foreach (MonoBehaviour b in Engine.s_Behaviours.ToArray())
                if (b.m_OnSent) Engine.Send(b, message, value);
        }

        /// <summary>Every GameObject that is not destroyed and not part of a prefab template.</summary>
        public static IEnumerable<GameObject> SceneObjects => Engine.s_Objects.FindAll(g => Engine.Up(g, x => !x.m_Template));
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object, float)> s_Doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_SceneLoading;

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (c is Rigidbody rb) s_Bodies.Add(rb);
            return c;
        }

        internal static bool Up(GameObject go, Predicate<GameObject> test)
        {
            for (Transform t = go.m_Transform; !(t is null); t = t.m_Parent)
                if (!test(t.m_GameObject)) return false;
            return true;
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                list[i].m_Transform.m_Children.ForEach(c => list.Add(c.m_GameObject));
            return list;
        }

        internal static List<Object> FindAll(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in s_Objects)
                if (go.activeInHierarchy) list.AddRange(go.m_Components.FindAll(c => type.IsInstanceOfType(c) && !c.m_Destroyed));
            return list;
        }

        /// <summary>Calls the named method, public or not, of the script's class or its bases;
        /// an exception is logged and does not stop the frame.</summary>
        internal static bool Send(MonoBehaviour b, string name, object arg = null)
        {
            if (!s_Methods.TryGetValue((b.GetType(), name), out MethodInfo mi))
            {
                for (Type t = b.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == name && m.GetParameters().Length <= 1);
                s_Methods[(b.GetType(), name)] = mi;
            }
            if (mi == null) return false;
            try
            {
                mi.Invoke(b, mi.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void SyncTree(GameObject root)
        {
            foreach (GameObject go in Tree(root))
                foreach (Component c in go.m_Components.ToArray()) SyncComponent(c);
        }

        /// <summary>Awake the first time the object is live; OnEnable / OnDisable as it turns on or off.</summary>
        internal static void SyncComponent(Component c)
        {
            if (c is MonoBehaviour b)
                Sync(b);
            else if (!c.m_Destroyed && c.m_GameObject.Live != c.m_WasLive)
                c.OnLiveChanged(c.m_WasLive = !c.m_WasLive);
        }

        internal static void Sync(MonoBehaviour b)
        {
            if (b.m_Destroyed) return;
            if (b.m_GameObject.Live && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            bool on = !b.m_Destroyed && b.m_GameObject.Live && b.m_Enabled;
            if (on != b.m_OnSent)
            {
                b.m_OnSent = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
            if (!b.m_GameObject.activeInHierarchy) StopCoroutines(b, c => true);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_OnSent && !b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
                if (message != null && b.m_OnSent) Send(b, message);
            }
        }

        private static float s_FixedClock;

        internal static void Step(float dt)
        {
            Time.s_FrameCount++;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += dt;

            Broadcast(null);
            // As many fixed steps of fixedDeltaTime as the frame's time holds, as the engine runs them.
            for (s_FixedClock += Time.s_DeltaTime; s_FixedClock >= Time.s_FixedDeltaTime - 1e-5f; s_FixedClock -= Time.s_FixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                foreach (Rigidbody rb in s_Bodies.ToArray())
                    if (rb.m_GameObject.Live) rb.Integrate(Time.s_FixedDeltaTime);
            }
            Broadcast("Update");
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Owner.m_GameObject.activeInHierarchy) StopCoroutines(c.m_Owner, x => x == c);
                else if (!c.m_Done && Time.frameCount >= c.m_ResumeFrame && Time.time >= c.m_ResumeTime && (c.m_WaitFor == null || c.m_WaitFor.m_Done))
                    Advance(c);
            }
            Broadcast("LateUpdate");
            foreach ((Object, float) d in s_Doomed.ToArray())
                if (d.Item2 <= Time.time && s_Doomed.Remove(d)) DestroyNow(d.Item1);

            Input.s_Down = Input.s_Up = false;
            Input.s_Keys.Clear();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.FindAll(c => c.m_Owner == owner && match(c)))
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        /// <summary>Runs to the next yield: null waits a frame, WaitForSeconds game time, a Coroutine
        /// its end; a yielded IEnumerator runs nested.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        c.m_Stack.Pop();
                        c.m_Done = c.m_Stack.Count == 0;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_ResumeFrame = Time.frameCount + 1;
                c.m_ResumeTime = top.Current is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                c.m_WaitFor = top.Current as Coroutine;
                return;
            }
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.Alive(obj)) s_Doomed.Add((obj, Time.time + delay));
        }

        /// <summary>OnDisable to the scripts that were on, OnDestroy to those that woke, then gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here is skipped without a message, whereas Unity refuses to
            // destroy a Transform and logs an error asking for the GameObject instead.
            if (!Object.Alive(obj) || obj is Transform) return;
            List<GameObject> tree = obj is GameObject go ? Tree(go) : new List<GameObject>();
            var comps = new List<Component>();
            tree.ForEach(g => comps.AddRange(g.m_Components));
            if (obj is Component one) comps.Add(one);

            foreach (Component c in comps)
                if (c is MonoBehaviour b && b.m_OnSent)
                {
                    b.m_OnSent = false;
                    Send(b, "OnDisable");
                }
            foreach (Component c in comps)
                if (c is MonoBehaviour b && b.m_Awoken) Send(b, "OnDestroy");
            foreach (Component c in comps)
            {
                if (c.m_WasLive) c.OnLiveChanged(false);
                c.m_Destroyed = true;
                if (c is MonoBehaviour b) StopCoroutines(b, x => true);
                c.m_GameObject.m_Components.Remove(c);
            }
            obj.m_Destroyed = true;
            tree.ForEach(g => g.m_Destroyed = true);
            if (obj is GameObject root)
            {
                root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
                root.m_Transform.m_Parent = null;
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Bodies.RemoveAll(b => b.m_Destroyed);
        }

        /// <summary>Deep-copies a hierarchy, its components and their serialized fields, pointing
        /// references inside the copy at the copy. The copy wakes unless it sits in a template or
        /// in a scene still being built.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)original).m_GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            copy.m_Building = true;
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);

            Transform t = copy.m_Transform;
            if (at == null && (parent is null || worldStays))
            {
                t.m_LocalPosition = src.m_Transform.position;
                t.m_LocalRotation = src.m_Transform.rotation;
            }
            t.SetParent(parent, at == null && worldStays);
            if (at != null)
            {
                t.position = at.Value.Item1;
                t.rotation = at.Value.Item2;
            }
            copy.m_Building = false;
            SyncTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Transform.GetType(), src.name) { tag = src.tag, m_ActiveSelf = src.m_ActiveSelf };
            Transform t = go.m_Transform, s = src.m_Transform;
            t.m_LocalPosition = s.m_LocalPosition;
            t.m_LocalRotation = s.m_LocalRotation;
            t.m_LocalScale = s.m_LocalScale;
            map[src] = go;
            map[s] = t;
            foreach (Component c in src.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    Component n = Attach(go, c.GetType());
                    map[c] = n;
                    if (c is Behaviour cb) ((Behaviour)n).m_Enabled = cb.m_Enabled;
                }
            foreach (Transform child in s.m_Children)
            {
                Transform ct = CloneTree(child.m_GameObject, map).m_Transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        /// <summary>Engine types copy all their fields, scripts the public and [SerializeField] ones.</summary>
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            // Unity's Instantiate serializes and deserializes the copy, so fields it cannot
            // serialize stay at their defaults and [Serializable] class instances become new
            // objects. This stub instead copies each qualifying field as it is. A plain class
            // object or a non-serializable type is therefore shared by reference between original
            // and copy, apart from Unity objects, single-rank arrays and List<T>, which Remap
            // rebuilds.
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && !typeof(IDictionary).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace?.StartsWith("UnityEngine") == true))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object r) ? r : o;
                case Array a:
                    var b = (Array)a.Clone();
                    // An array of rank above one is cloned, but its elements are not remapped, so
                    // a reference in it still points into the original. Unity does not serialize
                    // such arrays at all and leaves the copy's field at its default.
                    for (int i = 0; a.Rank == 1 && i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                    return b;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var n = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object x in l) n.Add(Remap(x, map));
                    return n;
                case Events.UnityEventBase _:
                    return Activator.CreateInstance(value.GetType());   // runtime listeners are not copied
                default:
                    return value;
            }
        }
    }
}
