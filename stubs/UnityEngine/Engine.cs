// Stand-in for the Unity engine's player loop: messages found by reflection (Awake, OnEnable, Start,
// Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy), coroutines, Invoke, deferred Destroy,
// Instantiate cloning with references remapped, scene building and blank placeholders for unset
// engine-typed fields. The host drives it with Engine.Step(). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        static List<GameObject> sObjects = new List<GameObject>();
        static List<Coroutine> sCoroutines = new List<Coroutine>();
        static List<Invocation> sInvokes = new List<Invocation>();
        static List<(Object obj, float time)> sDestroyQueue = new List<(Object, float)>();
        static Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        static int sOrder;
        static string sBuilding;
        static bool sBuildingAsset;
        internal static string ActiveScene = "";

        static List<Action> sNextFrame = new List<Action>();

        static List<(float time, Action action)> sTimers = new List<(float, Action)>();

        /// <summary>Runs an action once that many seconds of game time have passed.</summary>
        public static void After(float seconds, Action action) { sTimers.Add((Time.time + seconds, action)); }

        /// <summary>Runs an action at the start of the next frame, as a service's answer that
        /// arrives a frame later.</summary>
        public static void NextFrame(Action action) { sNextFrame.Add(action); }

        class Invocation { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }

        /// <summary>Clears the whole world, for a test that starts afresh.</summary>
        public static void Reset()
        {
            // What the last world held is gone, as after quitting: its singletons compare to null.
            foreach (GameObject g in sObjects)
            {
                foreach (Component c in g.Components) c.mDestroyed = true;
                g.mDestroyed = true;
            }
            sObjects.Clear(); sNextFrame.Clear(); sTimers.Clear(); sCoroutines.Clear(); sInvokes.Clear(); sDestroyQueue.Clear();
            ActiveScene = ""; sBuilding = null;
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Physics.Reset();
            SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> Live() { return sObjects.Where(g => !g.mDestroyed && !g.mAsset).ToList(); }

        internal static void Register(GameObject go)
        {
            go.mOrder = sOrder++;
            go.mScene = sBuilding ?? ActiveScene;
            go.mAsset = sBuildingAsset;
            sObjects.Add(go);
        }

        internal static bool Loading(GameObject go) { return sBuilding != null && go.mScene == sBuilding; }

        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.mParent = old.mParent;
            if (old.mParent != null) old.mParent.Children[old.mParent.Children.IndexOf(old)] = rt;
            rt.Children = old.Children;
            foreach (Transform c in rt.Children) c.mParent = rt;
            go.Components[0] = rt;
            return rt;
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo Method(Type type, string name)
        {
            if (sMethods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            sMethods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message on a behaviour if it has one; an exception is logged as Unity does.</summary>
        internal static bool Send(MonoBehaviour b, string name, object[] args = null)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return false;
            int n = m.GetParameters().Length;
            object[] pass = n == 0 ? null : (args ?? new object[0]).Take(n).Concat(Enumerable.Repeat<object>(null, Math.Max(0, n - (args?.Length ?? 0)))).ToArray();
            try
            {
                object result = m.Invoke(b, pass);
                if (result is IEnumerator routine && b.gameObject.activeInHierarchy) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy && !Loading(c.gameObject)) Wake(mb);
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.mDestroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.mAwoken) { b.mAwoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.mOnEnabled && b.gameObject.activeInHierarchy) { b.mOnEnabled = true; Send(b, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (!b.mOnEnabled) return;
            b.mOnEnabled = false;
            Send(b, "OnDisable");
        }

        internal static void Activated(GameObject go)
        {
            if (Loading(go)) return;
            foreach (var b in Subtree(go).Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList())
                Wake(b);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var b in Subtree(go).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList())
            {
                Sleep(b);
                sCoroutines.RemoveAll(c => c.Owner == b);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (Loading(b.gameObject)) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.Children.ToList())
                foreach (GameObject g in Subtree(c.gameObject)) yield return g;
        }

        // ---------------------------------------------------------------- frame loop

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate and physics, Update, Invoke,
        /// coroutines, LateUpdate, then the Destroy calls of the frame.</summary>
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            SceneManager.RunPending();
            var later = sNextFrame.ToList();
            sNextFrame.Clear();
            foreach (Action a in later)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            var all = Behaviours();
            foreach (var b in all)
                if (!b.mStarted && Runs(b)) { b.mStarted = true; Send(b, "Start"); }
            // FixedUpdate and the physics step run exactly once per Step in this stub. In Unity
            // they run zero or more times per frame, as the fixed timestep requires.
            foreach (var b in all) if (b.mStarted && Runs(b)) Send(b, "FixedUpdate");
            Physics.Simulate(sObjects.Where(g => g.activeInHierarchy).ToList());
            foreach (var b in all) if (b.mStarted && Runs(b)) Send(b, "Update");
            RunInvokes();
            foreach (var t in sTimers.Where(t => t.time <= Time.time + 1e-4f).ToList())
            {
                sTimers.Remove(t);
                try { t.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunCoroutines();
            foreach (var b in all) if (b.mStarted && Runs(b)) Send(b, "LateUpdate");
            FlushDestroy(false);
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour b) { return !b.mDestroyed && b.mOnEnabled && b.enabled && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            return sObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Runs frames for the given number of seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < frames; i++) Step();
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t) { sDestroyQueue.Add((obj, Time.time + t)); }

        static void FlushDestroy(bool all)
        {
            var due = sDestroyQueue.Where(d => all || d.time <= Time.time + 1e-4f).ToList();
            sDestroyQueue.RemoveAll(due.Contains);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                foreach (GameObject g in Subtree(go).Reverse().ToList()) Kill(g);
                if (go.transform.mParent != null) go.transform.mParent.Children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) { Sleep(b); sCoroutines.RemoveAll(x => x.Owner == b); sInvokes.RemoveAll(x => x.Owner == b); if (b.mAwoken) Send(b, "OnDestroy"); }
                c.gameObject.Components.Remove(c);
                c.mDestroyed = true;
            }
            else obj.mDestroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (var b in g.Components.OfType<MonoBehaviour>().ToList())
            {
                sCoroutines.RemoveAll(x => x.Owner == b);
                sInvokes.RemoveAll(x => x.Owner == b);
                if (b.mAwoken) Send(b, "OnDestroy");
                b.mDestroyed = true;
            }
            foreach (var c in g.Components) c.mDestroyed = true;
            g.mDestroyed = true;
            sObjects.Remove(g);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.Done = true;
                return c;
            }
            sCoroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Waiting != null)
                {
                    if (c.Waiting()) return;
                    c.Waiting = null;
                }
                IEnumerator top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.Stack.Clear(); }
                if (!more)
                {
                    if (c.Stack.Count > 0) c.Stack.Pop();
                    if (c.Stack.Count == 0) { c.Done = true; sCoroutines.Remove(c); }
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds w) { float until = Time.time + w.Seconds; c.Waiting = () => Time.time < until - 1e-4f; return; }
                if (y is Coroutine other) { c.Waiting = () => !other.Done; continue; }
                if (y is AsyncOperation op) { c.Waiting = () => !op.isDone; continue; }
                if (y is CustomYieldInstruction cy) { c.Waiting = () => cy.keepWaiting; continue; }
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                // In this stub, any other yielded value resumes in the next Step's coroutine
                // phase, including WaitForFixedUpdate and WaitForEndOfFrame. In Unity,
                // WaitForFixedUpdate resumes after the next FixedUpdate, and WaitForEndOfFrame
                // resumes at the end of the current frame.
                c.Waiting = () => false;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (var c in sCoroutines.ToList())
                if (!c.Done && c.Owner && c.Owner.gameObject.activeInHierarchy && sCoroutines.Contains(c)) Advance(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            foreach (var c in sCoroutines.Where(c => c.Owner == owner && (routine == null || c == routine)).ToList())
            {
                c.Done = true;
                sCoroutines.Remove(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            sInvokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }


        static void RunInvokes()
        {
            foreach (var i in sInvokes.Where(i => i.Time <= Time.time + 1e-4f).ToList())
            {
                if (i.Repeat > 0) i.Time += i.Repeat; else sInvokes.Remove(i);
                if (i.Owner && i.Owner.gameObject.activeInHierarchy) Send(i.Owner, i.Method);
            }
        }

        // ---------------------------------------------------------------- scenes and prefabs

        /// <summary>Builds a scene: the objects that <paramref name="build"/> creates belong to it and
        /// get Awake and OnEnable only once the whole scene is built.</summary>
        internal static void BuildScene(string scene, Action build)
        {
            string outer = sBuilding;
            sBuilding = scene;
            int first = sOrder;
            List<GameObject> built;
            try
            {
                build();
                built = sObjects.Where(g => g.mOrder >= first && g.mScene == scene && !g.mAsset).ToList();
                foreach (GameObject g in built) FillPlaceholders(g);
            }
            finally { sBuilding = outer; }
            foreach (GameObject g in built.Where(g => g.transform.mParent == null)) if (g.activeInHierarchy) Activated(g);
        }

        /// <summary>Builds a prefab asset: it never wakes, and Instantiate clones it.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            bool outer = sBuildingAsset;
            sBuildingAsset = true;
            int first = sOrder;
            GameObject prefab;
            try
            {
                prefab = build();
                foreach (GameObject g in sObjects.Where(g => g.mOrder >= first && g.mAsset).ToList()) FillPlaceholders(g);
            }
            finally { sBuildingAsset = outer; }
            return prefab;
        }

        internal static void UnloadScene(string scene)
        {
            foreach (GameObject g in sObjects.Where(g => g.mScene == scene && g.transform.mParent == null && !g.mAsset).ToList()) DestroyNow(g);
        }

        internal static void UnloadAllBut(string keep)
        {
            FlushDestroy(true);
            foreach (GameObject g in sObjects.Where(g => g.mScene != keep && g.transform.mParent == null && !g.mAsset).ToList()) DestroyNow(g);
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static readonly Dictionary<Type, Type> sConcrete = new Dictionary<Type, Type>
        {
            { typeof(Collider), typeof(BoxCollider) }, { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(UI.Graphic), typeof(UI.Image) }, { typeof(UI.Selectable), typeof(UI.Button) },
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) }, { typeof(Behaviour), typeof(Canvas) },
            { typeof(Component), typeof(Transform) },
        };

        /// <summary>Gives each unset serialized field of an engine type a blank placeholder, as an
        /// editor-made scene would hold that object. Game types, lists, arrays and prefabs are left.</summary>
        static void FillPlaceholders(GameObject go)
        {
            foreach (Component c in go.Components.ToList())
            {
                if (c.GetType().Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    Type t = f.FieldType;
                    if (!typeof(Object).IsAssignableFrom(t) || t.Assembly != typeof(Object).Assembly) continue;
                    if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) continue;
                    if (f.GetValue(c) as Object) continue;
                    if (t.IsAbstract && !sConcrete.ContainsKey(t)) continue;
                    f.SetValue(c, Placeholder(go, f.Name, sConcrete.TryGetValue(t, out Type concrete) ? concrete : t));
                }
            }
        }

        static Object Placeholder(GameObject owner, string name, Type t)
        {
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                var child = new GameObject(name);
                child.mScene = owner.mScene;
                child.mAsset = owner.mAsset;
                child.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return child;
                if (t == typeof(Transform)) return child.transform;
                return child.AddComponent(t);
            }
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays = false)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Cloning anything that is neither a GameObject nor a Component returns the same
            // instance in this stub. Unity's Instantiate returns a new copy of such an object, for
            // example a ScriptableObject.
            if (source == null) return original;
            var map = new Dictionary<Object, Object>();
            bool asset = sBuildingAsset;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            copy.mActiveSelf = source.mActiveSelf;
            if (parent != null) copy.transform.SetParent(parent, worldStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (!asset && copy.activeInHierarchy) Activated(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.mActiveSelf = false;
            if (source.transform is RectTransform) MakeRect(copy);
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyFields(source.transform, copy.transform, map);
            foreach (Component c in source.Components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.Children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            foreach (Transform child in copy.transform.Children)
                child.gameObject.mActiveSelf = ((GameObject)map.First(p => p.Value == child.gameObject).Key).mActiveSelf;
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), f.FieldType, map, depth, out bool ok);
                if (ok) f.SetValue(to, v);
            }
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            if (v is Object o) return o && map.TryGetValue(o, out Object mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Events.UnityEventBase ev) return ev.CloneRemapped(map);
            if (depth > 7) { ok = false; return null; }
            if (v is Array a)
            {
                Type et = t.GetElementType();
                Array n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1, out _), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, et, map, depth + 1, out _));
                return n;
            }
            if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            ok = false;
            return null;
        }
    }
}
