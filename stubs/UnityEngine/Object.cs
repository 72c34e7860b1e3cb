// Plain stand-in for the Unity engine (UnityEngine.dll), not Unity's code: objects, components and
// the transform hierarchy, with the messages and copies that the game's scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool _destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.DestroyQueue.Add(obj); }

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent, null);
        /// <summary>
        /// The rotation argument is ignored, unlike Unity, which applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Engine.Instantiate(original, parent, position);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => Engine.Live<Component>().Where(c => includeInactive || c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _asset;
        bool _active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf { get => _active; internal set => _active = value; }
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>Prefab assets and their children get no messages.</summary>
        internal bool InScene => transform.parent == null ? !_asset : transform.parent.gameObject.InScene;

        public void SetActive(bool value)
        {
            if (_destroyed || _active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy && InScene) Engine.Activate(this, value);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            _components.Add(c);
            Engine.All.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour mb && activeInHierarchy && InScene)
                Engine.Wake(mb, true);
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object and its children; children that are inactive themselves are skipped unless asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(GameObject go)
            {
                found.AddRange(go._components.OfType<T>());
                foreach (var child in go.transform._children)
                    if (includeInactive || child.gameObject._active) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in this stub, so changing it sends no OnEnable or OnDisable.
        /// Unity's enabled property sends them.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awake, _started, _enabled;
        internal readonly List<(IEnumerator routine, float wake)> _routines = new List<(IEnumerator, float)>();

        /// <summary>Runs to the first yield now, then on the frames; it stops when the object goes inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Step(this, routine);
            return new Coroutine();
        }

        public void StopAllCoroutines() => _routines.Clear();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent { get => _parent; set => SetParent(value); }
        /// <summary>
        /// Positions add up by translation only. Rotation and scale, which Unity applies through
        /// the parent chain, play no part.
        /// </summary>
        public Vector3 position
        {
            get => _parent != null ? _parent.position + localPosition : localPosition;
            set => localPosition = _parent != null ? value - _parent.position : value;
        }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays) position = world;
        }

        public void DetachChildren()
        {
            foreach (var child in _children.ToList()) child.SetParent(null);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t._children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    /// <summary>A UI transform; its position is in screen pixels and sizeDelta spans its rectangle.</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition is a plain field here with no link to position. In Unity, setting it
        /// moves the rectangle.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        internal bool Contains(Vector3 p) => sizeDelta.x > 0 && Mathf.Abs(p.x - position.x) <= sizeDelta.x / 2 && Mathf.Abs(p.y - position.y) <= sizeDelta.y / 2;
    }
}
