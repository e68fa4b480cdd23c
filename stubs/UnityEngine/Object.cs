// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// objects with components, activation, deferred Destroy and Instantiate cloning. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string mName;
        [NonSerialized] internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the bare name, while Unity's ToString adds the type in parentheses after the name.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Moves the root of any object, child or not, to the kept scene. Unity acts only on
            // root objects and logs a warning for others.
            if (go) go.transform.root.gameObject.mScene = Engine.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.Clone(original, parent, null, null, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components)
                .Concat(Engine.Live().Where(g => g.activeInHierarchy).Cast<Object>()).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> Components = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal bool mAsset;
        [NonSerialized] internal string mScene;
        [NonSerialized] internal int mOrder;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Components.Add(new Transform { gameObject = this });
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)Components[0]; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || !mActiveSelf || mAsset) return false;
                Transform p = transform.parent;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activated(this);
            else if (was && !now) Engine.Deactivated(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type))
                return transform is RectTransform ? transform : Engine.MakeRect(this);
            if (NeedsRect(type) && !(transform is RectTransform)) Engine.MakeRect(this);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        static bool NeedsRect(Type type)
        {
            return typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type)
                || typeof(CanvasGroup).IsAssignableFrom(type);
        }

        public T GetComponent<T>() { return Components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list)
        {
            if (!inactive && !go.activeInHierarchy && !go.mAsset) return;
            list.AddRange(go.Components.OfType<T>());
            foreach (Transform c in go.transform.Children) Collect(c.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var b in Components.OfType<MonoBehaviour>().ToArray())
                found |= Engine.Send(b, method, value == null ? null : new[] { value });
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        [NonSerialized] GameObject mGameObject;
        public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
        public void SendMessage(string method, SendMessageOptions options) { mGameObject.SendMessage(method, null, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy) Engine.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken, mStarted, mOnEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine); }
        public void Invoke(string method, float time) { Engine.Invoke(this, method, time, -1); }
        public void CancelInvoke(string method) { Engine.CancelInvoke(this, method); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> Waiting;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text is dropped, while Unity's attribute keeps it in a public header field.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The attribute stores nothing, and AddComponent adds no required component. Unity adds the
    /// named component whenever it adds one that carries this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
