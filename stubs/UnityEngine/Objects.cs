// Stand-in for the game engine (UnityEngine): objects with the engine's fake null, game objects,
// components and behaviours, Instantiate as a deep copy, Find and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Instantiate(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isPrefab;
        Transform transformRef;

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isPrefab = Engine.buildingPrefab;
            Type t = types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            transformRef = (Transform)Engine.Attach(this, t);
            Engine.Register(this);
            foreach (Type type in types)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfFlag;
        internal bool activeInHierarchy => activeSelfFlag && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) is null) AddComponent(req.m_Type0);
            Component c = Engine.Attach(this, type);
            Engine.Added(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                if (includeInactive || child.gameObject.activeSelf)
                    foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            // Parents are searched here whether they are active or not, unlike Unity, whose
            // GetComponentInParent without includeInactive skips inactive GameObjects.
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                Engine.Call(b, methodName, value == null ? new object[0] : new[] { value });
        }

        /// <summary>
        /// The name is matched whole here, unlike Unity, where a name containing '/' is followed as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awakened, started, onEnableDone;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && !destroyed && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, value == null ? new object[0] : new[] { value }), methodName);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal float waitUntilTime;
        internal bool stopped, done;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitUntil
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> check;
        internal bool isDone => check == null || check();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
