// Stand-in for the Unity engine (no registry serves it): objects, components, transforms, behaviours,
// and the frame loop that the host steps in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // Unity's null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destroy only queues the object; at the end of the frame queued GameObjects are removed
        /// with their children, but a queued component stays in place, unlike Unity, which removes
        /// that component too.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroying.Add(obj);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; no OnEnable or OnDisable message is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }
            // The new behaviour's Awake waits for the next Engine.Frame, unlike Unity, which runs
            // Awake inside AddComponent on an active object.
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// These include components on inactive children, unlike Unity, whose default call skips
        /// inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Transform GetChild(int index) => children[index];
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);

        public Vector3 position
        {
            // Positions ignore localScale, unlike Unity, where a parent's scale also scales its
            // children's offsets.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Routine { owner = this, body = routine });
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.body == routine);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.repeats.Add(new Engine.Repeat { owner = this, method = methodName, next = Engine.now + time, rate = repeatRate });
        public void Invoke(string methodName, float time) =>
            Engine.repeats.Add(new Engine.Repeat { owner = this, method = methodName, next = Engine.now + time, once = true });
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The host's side: it hands over the scene builders, loads a scene and steps the frames.
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public int frame; public double wake; }
        internal class Repeat { public MonoBehaviour owner; public string method; public double next; public float rate; public bool once; }

        public static Action[] scenes;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Repeat> repeats = new List<Repeat>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame, activeScene, loading = -1;
        internal static double now;

        public static void Load(int buildIndex)
        {
            objects.ToList().ForEach(Kill);
            routines.Clear();
            repeats.Clear();
            Physics.touching.Clear();
            activeScene = buildIndex;
            scenes[buildIndex]();
        }

        // An object the host keeps only to be instantiated: it gets no messages and takes no part in physics.
        public static void Prefab(GameObject prefab) => objects.RemoveAll(o => prefab.transform.Tree().Contains(o.transform));

        public static void Frame()
        {
            frame++;
            now += Time.deltaTime;
            for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0;)
            {
                fresh.ForEach(b => Call(b, "Awake"));
                fresh.ForEach(b => { b.started = true; Call(b, "Start"); });
            }
            Physics.Step();
            Send("Update");
            foreach (var r in routines.ToList())
            {
                if (r.frame <= frame && r.wake <= now + 1e-6 && routines.Contains(r))
                {
                    Step(r);
                }
            }
            foreach (var r in repeats.ToList())
            {
                if (r.owner == null)
                {
                    repeats.Remove(r);
                }
                else if (r.next <= now + 1e-6 && r.owner.gameObject.activeInHierarchy)
                {
                    r.next += r.rate;
                    if (r.once)
                    {
                        repeats.Remove(r);
                    }
                    Call(r.owner, r.method);
                }
            }
            Send("LateUpdate");
            foreach (var o in destroying.ToList())
            {
                if (o is GameObject g)
                {
                    g.transform.Tree().ToList().ForEach(t => Kill(t.gameObject));
                    g.transform.parent?.children.Remove(g.transform);
                }
            }
            destroying.Clear();
            Input.buttons.Clear();
            if (loading >= 0)
            {
                Load(loading);
                loading = -1;
            }
        }

        static void Kill(GameObject o)
        {
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
            objects.Remove(o);
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());

        static void Send(string message)
        {
            foreach (var b in Behaviours().ToList())
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Call(b, message);
                }
            }
        }

        // Messages are found by name, private methods included.
        internal static void Call(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Step(Routine r)
        {
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy || !r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            if (!routines.Contains(r))
            {
                routines.Add(r);
            }
            r.frame = frame + 1;
            r.wake = r.body.Current is WaitForSeconds wait ? now + wait.seconds : 0;
        }

        // A clone has a new instance of each component with its serialized fields copied, lists copied into
        // new lists, references into the cloned hierarchy pointed at the clone's parts, and its own materials.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var clone = Copy(original, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(from is MonoBehaviour) || field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            field.SetValue(to, Map(field.GetValue(from), map));
                        }
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            // The clone keeps the original's name unchanged, unlike Unity, which appends
            // "(Clone)".
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var added = (Component)Activator.CreateInstance(c.GetType(), true);
                added.gameObject = copy;
                copy.components.Add(added);
                map[c] = added;
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value is Material material)
            {
                return new Material(material);
            }
            if (value is IList list && !(value is Array))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            return value != null && map.TryGetValue(value, out var mapped) ? mapped : value;
        }
    }
}
