// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: destroyed objects test false and equal null, behaviours wake
    /// with Awake and OnEnable once their object is live, and Instantiate copies a GameObject tree,
    /// pointing references into the source at their copies.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = (original as GameObject).transform;
            return Instantiate(original, parent ? parent.position + source.localPosition : source.position, source.rotation, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        // Every caller copies a GameObject tree.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            GameObject.CopyTree(original as GameObject, parent, position, rotation) as T;

        /// <summary>
        /// Acts at once, sending any OnDisable and OnDestroy during the call; Unity delays
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inert;
        private bool activeSelf = true;
        public int layer;

        public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
        internal GameObject(string name, bool inert) { this.name = name; this.inert = inert; AddComponent<Transform>(); }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        internal bool Inert => inert || (transform.parent && transform.parent.gameObject.Inert);
        internal bool Live => !Inert && activeInHierarchy && !destroyed;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool wasLive = Live;
            activeSelf = value;
            if (wasLive == Live) return;
            foreach (var b in GetComponentsInChildren<Behaviour>(true))
            {
                // Wake skips behaviours already awoken, so reactivating sends them no OnEnable,
                // unlike Unity.
                if (Live) b.Wake(); else if (b.awoken && b.enabled) Engine.Send(b, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!GetComponent(req.m_Type0)) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (Live && c is Behaviour b) b.Wake();
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            (c as Behaviour)?.Retire();
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components.ToArray()) (c as Behaviour)?.Retire();
            foreach (var c in components) c.destroyed = true;
            if (transform.parent) transform.parent.children.Remove(transform);
            destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeSelf) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, found, includeInactive);
        }

        public void SendMessage(string methodName, object value)
        {
            // Components without a matching method are skipped silently; Unity by default logs an
            // error when nothing receives the message.
            foreach (var c in components.ToArray()) Engine.Send(c, methodName, value);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            // Only spheres and capsules get a collider here; in Unity every primitive gets one,
            // such as a BoxCollider for a cube.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            return go;
        }

        // Copies a tree, then points every serialized reference into the source tree at its copy.
        internal static GameObject CopyTree(GameObject source, Transform parent, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyObjects(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            copy.transform.rotation = rotation;
            if (parent) copy.transform.SetParent(parent);
            copy.transform.position = position;
            if (copy.Live) foreach (var b in copy.GetComponentsInChildren<Behaviour>()) b.Wake();
            return copy;
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { layer = source.layer, activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.rotation = source.transform.rotation;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = go; cc.name = go.name;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.parent = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || from.GetType().IsValueType)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                // Primitive arrays and other class instances come back as the same reference,
                // shared with the source; Unity gives the clone its own copy of serializable ones.
                case Array a when !a.GetType().GetElementType().IsPrimitive:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case System.Collections.IList list when value.GetType().IsGenericType:
                    var newList = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
            }
            var vt = value.GetType();
            if (vt.IsValueType && !vt.IsPrimitive && !vt.IsEnum && vt.Namespace != "UnityEngine")
            {
                object boxed = Activator.CreateInstance(vt);
                CopyFields(value, boxed, vt, map);
                return boxed;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.Live) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal void Retire()
        {
            if (!awoken) return;
            if (enabled) Engine.Send(this, "OnDisable");
            Engine.Send(this, "OnDestroy");
        }

        internal void Wake()
        {
            if (awoken || destroyed) return;
            awoken = true;
            Engine.live.Add(this);
            Engine.Send(this, "Awake");
            if (enabled && !destroyed) Engine.Send(this, "OnEnable");
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Adds the parent's position only; in Unity the parents' rotation and scale also
            // apply, and rotation here is a world value that parents never change.
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.LookRotation(Vector3.Cross(value, Vector3.up), Vector3.up);
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            bool wasLive = gameObject.Live;
            if (parent) parent.children.Remove(this);
            parent = newParent;
            if (parent) parent.children.Add(this);
            position = world;
            if (!wasLive && gameObject.Live) foreach (var b in gameObject.GetComponentsInChildren<Behaviour>()) b.Wake();
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
    }
}
