// Plain stand-in for the Unity engine: the player loop that a host drives (frames, messages,
// coroutines, end-of-frame destroys, a synchronization context) and Unity-like Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> All = new List<Component>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext _context = new LoopContext();

        /// <summary>Continuations posted here run at the start of the next frame, as under Unity's context.</summary>
        class LoopContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static IEnumerable<T> Live<T>() where T : Component
            => All.OfType<T>().Where(c => !c._destroyed && c.gameObject.InScene).ToList();

        /// <summary>Calls a message on its most derived declaration, public or not; an exception is logged.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            var type = mb.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _messages[(type, message)] = method;
            }
            try { method?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Awake and OnEnable, or OnDisable, down a hierarchy whose activity changed.</summary>
        internal static void Activate(GameObject go, bool on)
        {
            var children = go.transform._children.ToList();
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy != on || mb._destroyed) return;
                Wake(mb, on);
            }
            foreach (var child in children)
                if (child.gameObject.activeSelf) Activate(child.gameObject, on);
        }

        /// <summary>Awake the first time, then OnEnable or OnDisable when the behaviour's state changes.</summary>
        internal static void Wake(MonoBehaviour mb, bool on)
        {
            if (on && !mb._awake) { mb._awake = true; Send(mb, "Awake"); }
            if (!mb.enabled || mb.gameObject.activeInHierarchy != on || mb._enabled == on) return;
            mb._enabled = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
            if (!on) mb.StopAllCoroutines();
        }

        /// <summary>
        /// Only a WaitForSeconds delays the next step. Any other yielded value, including a nested
        /// IEnumerator, resumes on the next frame here, whereas Unity waits for a nested coroutine
        /// to finish before resuming the outer one.
        /// </summary>
        internal static void Step(MonoBehaviour mb, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    mb._routines.Add((routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0f)));
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => !(p.Key is GameObject)).ToList())
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (copy.activeInHierarchy && copy.InScene) Activate(copy, true);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeSelf = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform._children)
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>Copies what Unity serializes: public and [SerializeField] fields.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
            }
            var type = value.GetType();
            // Values that are IEnumerable, such as a List<T>, are passed on by reference here, so
            // the clone shares the list with the original. Unity's serialization gives the copy
            // its own list.
            if (type.IsValueType || type == typeof(string) || (type.Attributes & TypeAttributes.Serializable) == 0 || value is IEnumerable) return value;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map);
            return copy;
        }

        /// <summary>One frame: posted continuations, Start and Update, coroutines, then the destroys.</summary>
        public static void Frame(float deltaTime)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                while (_context.Queue.TryDequeue(out var work))
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                var behaviours = Live<MonoBehaviour>();
                foreach (var mb in behaviours.Where(m => !m._started))
                    if (mb._awake && mb.isActiveAndEnabled) { mb._started = true; Send(mb, "Start"); }
                foreach (var mb in behaviours)
                    if (mb._started && mb.isActiveAndEnabled) Send(mb, "Update");
                foreach (var mb in behaviours)
                    foreach (var r in mb._routines.ToList())
                        if (Time.time >= r.wake && mb.isActiveAndEnabled && mb._routines.Remove(r)) Step(mb, r.routine);
                while (DestroyQueue.Count > 0)
                {
                    var obj = DestroyQueue[0];
                    DestroyQueue.RemoveAt(0);
                    DestroyNow(obj);
                }
                Input.mouseScrollDelta = Vector2.zero;
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>
        /// No OnDestroy message is sent for a destroyed component, or for any behaviour under a
        /// destroyed object. Unity calls OnDestroy on behaviours that were awake.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb._enabled) Send(mb, "OnDisable");
                go._components.Remove(c);
                c._destroyed = true;
                return;
            }
            if (go.activeInHierarchy && go.InScene)
            {
                go.activeSelf = false;
                Activate(go, false);
            }
            go.transform.SetParent(null, false);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
                foreach (var comp in t.gameObject._components.Append<Object>(t.gameObject))
                    comp._destroyed = true;
            All.RemoveAll(x => x._destroyed);
        }

        /// <summary>Destroys every object and forgets the registered prefabs, for a fresh scene.</summary>
        public static void Reset()
        {
            foreach (var root in All.Where(c => c is Transform t && t.parent == null).ToList())
                DestroyNow(root.gameObject);
            DestroyQueue.Clear();
            Resources.Clear();
            while (_context.Queue.TryDequeue(out _)) { }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
