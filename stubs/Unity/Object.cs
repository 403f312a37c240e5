// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour, ScriptableObject. No engine: objects live in plain lists, Instantiate makes a deep
// copy (references inside the copied tree point at the copies, as in Unity), and an object counts
// as false once destroyed. Objects instantiated at run time join the StandIn.World scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get => _name; set => _name = value; }
        string _name = "";
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go)
            {
                var copy = go.CloneTree();
                copy.name = go.name + "(Clone)";
                if (parent) copy.transform.SetParent(parent, false);
                StandIn.World.Add(copy);
                return copy as T;
            }
            // A null original ends in a NullReferenceException here, where Unity throws an
            // ArgumentException. A Component original is cloned alone, without its GameObject,
            // whereas Unity copies the whole object and returns the matching component.
            var clone = (T)original.CloneAsset();
            clone.name = original.name + "(Clone)";
            return clone;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Only GameObject originals work here; anything else gives a NullReferenceException.
            // Unity also accepts components here.
            var go = (original as GameObject).CloneTree();
            go.name = original.name + "(Clone)";
            if (parent) go.transform.SetParent(parent, false);
            go.transform.position = position;
            go.transform.rotation = rotation;
            StandIn.World.Add(go);
            return go as T;
        }

        // As in Unity, Destroy takes effect at the end of the current step.
        public static void Destroy(Object obj)
        {
            // Outside a step the object is destroyed at once, whereas Unity always waits for the
            // end of the frame.
            if (StandIn.World.InStep) StandIn.World.DestroyLater(obj);
            else DestroyImmediate(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        // Assets (materials, skins, defs) copy field by field; their arrays are copied too, so an
        // edit to the copy leaves the original alone.
        internal virtual Object CloneAsset()
        {
            var clone = (Object)MemberwiseClone();
            foreach (var f in AllFields(GetType()))
                if (f.GetValue(clone) is Array a) f.SetValue(clone, a.Clone());
            return clone;
        }

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // Set on objects the asset catalogue builds: their inner make-up is not known here, so a
        // child asked for by name (lazyChildren) or a component asked for (lazyParts) is made on
        // demand as a blank placeholder.
        internal bool lazyChildren, lazyParts;
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            c.OnAdded();
            if (StandIn.World.Contains(this)) StandIn.World.Wake(c);
            return c;
        }
        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            if (lazyParts && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return AddComponent(type);
            return null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        /// <summary>
        /// includeInactive is ignored. No object here is ever inactive, so all descendants are
        /// always searched.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in SelfAndDescendants())
                foreach (var c in go.components)
                    if (c is T t) return t;
            if (lazyParts) return GetComponent<T>();
            return default;
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => SelfAndDescendants().SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.SelfAndDescendants())
                    yield return g;
        }

        internal void DestroyTree()
        {
            foreach (var g in SelfAndDescendants().ToList())
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            if (transform.parent) transform.parent.children.Remove(transform);
            StandIn.World.Remove(this);
        }

        // Deep copy of the tree. Every field of the copied components that points into the
        // original tree is pointed at the matching copy.
        internal GameObject CloneTree()
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyNode(map, null);
            foreach (var pair in map)
                if (pair.Value is Component c)
                    foreach (var f in AllFields(c.GetType()))
                        if (f.Name != "children" && f.Name != "<gameObject>k__BackingField" && f.Name != "_parent")
                            f.SetValue(c, Remap(f.GetValue(c), map, 0));
            return copy;
        }

        GameObject CopyNode(Dictionary<Object, Object> map, Transform parent)
        {
            var go = new GameObject(name) { lazyChildren = lazyChildren, lazyParts = lazyParts, tag = tag };
            go.components.Clear();
            map[this] = go;
            foreach (var c in components)
            {
                var cc = c.ShallowCopy();
                cc.gameObject = go;
                if (cc is Transform t) { t.children = new List<Transform>(); t._parent = parent; parent?.children.Add(t); }
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children)
                child.gameObject.CopyNode(map, go.transform);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Array a when depth < 2:
                    var et = a.GetType().GetElementType();
                    if (et.IsPrimitive || et == typeof(string) || et.IsEnum) return value;
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                    return copy;
                default:
                    var type = value.GetType();
                    if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && depth < 2 && type.Namespace != "UnityEngine")
                    {
                        foreach (var f in AllFields(type))
                        {
                            var v = f.GetValue(value);
                            if (v is Object || v is Array) f.SetValue(value, Remap(v, map, depth + 1));
                        }
                    }
                    // Lists and other reference values pass through unchanged, so the copied
                    // component shares them with the original and they still point into the
                    // original tree. Unity's Instantiate gives the copy its own serialized lists,
                    // remapped to the new tree.
                    return value;
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        // A component is named after its object, as in Unity.
        public override string name { get => gameObject ? gameObject.name : base.name; set { if (gameObject) gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        internal virtual Component ShallowCopy() => (Component)MemberwiseClone();
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform _parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var pos = position; var rot = rotation;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept; localScale is left as it was, whereas Unity
            // also adjusts it to keep the world scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        Vector3 ParentScale => _parent ? _parent.lossyScale : Vector3.one;
        public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;
        public Vector3 position
        {
            get => _parent ? _parent.position + _parent.rotation * Vector3.Scale(ParentScale, localPosition) : localPosition;
            set
            {
                if (!_parent) { localPosition = value; return; }
                var s = ParentScale;
                var local = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                var next = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (!next && current.gameObject.lazyChildren)
                {
                    var go = new GameObject(part) { lazyChildren = true, lazyParts = true };
                    go.transform.SetParent(current, false);
                    next = go.transform;
                }
                if (!next) return null;
                current = next;
            }
            return current;
        }
    }
}
