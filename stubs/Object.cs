// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
// Unity is the host and is not rebuilt: only the members the game's scripts and the example call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.pendingDestroy.Add(obj);
        }

        /// <summary>Keeps the root of the object's hierarchy through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
            while (t.parent != null)
            {
                t = t.parent;
            }
            t.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        private static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        private bool _active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.gameObjects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.gameObjects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Deactivation stops the coroutines below; activation wakes what never woke.</summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _active = value;
            if (Engine.building || was == activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                Engine.Activate(this);
            }
            else
            {
                Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (!Engine.building && activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual void OnAwake()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        OnEnabled();
                    }
                    else
                    {
                        OnDisabled();
                    }
                }
            }
        }

        internal virtual void OnEnabled()
        {
        }

        internal virtual void OnDisabled()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        internal override void OnAwake() => Engine.Send(this, "Awake");
        internal override void OnEnabled() => Engine.Send(this, "OnEnable");
    }

    /// <summary>World position = parent's world position + parent's world scale × localPosition;
    /// rotation is stored, not applied.</summary>
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Vector3 eulerAngles { get; set; }

        internal Vector3 lossyScale => _parent == null ? localScale : Multiply(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Multiply(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 offset = value - _parent.position;
                Vector3 scale = _parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            _parent?.children.Remove(this);
            _parent = parent;
            _parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform GetChild(int index) => children[index];

        private static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
