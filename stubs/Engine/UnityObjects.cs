// Stand-in for Unity's engine API: Object, GameObject, Component, Transform, Instantiate and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroy = true;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original);
        /// <summary>
        /// Only these two forms exist in this stub. Unity also offers Instantiate overloads that
        /// take a parent Transform, or a position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineHost.Hierarchy())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t) return t;
            return null;
        }

        // A copy of this object (assets; components are copied by Cloner).
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroy;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            EngineHost.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            EngineHost.RefreshTree(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in EngineHost.Subtree(this))
                if (includeInactive || go.activeInHierarchy)
                {
                    var c = go.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) UseRectTransform();
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in req.Types)
                    if (GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Refresh(mb);
            return c;
        }

        // Like Unity, adding a RectTransform replaces the plain Transform.
        internal void UseRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rt = new RectTransform { gameObject = this };
            old.MoveInto(rt);
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
        }

        public void SendMessage(string methodName) => Send(methodName, null, false);
        public void SendMessage(string methodName, object value) => Send(methodName, value, true);

        void Send(string methodName, object value, bool hasValue)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= EngineHost.Message(mb, methodName, value, hasValue);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineHost.Hierarchy())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;

        public override string name
        {
            get => gameObject != null ? gameObject.name : base.name;
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);

        // Engine bookkeeping a copy must not inherit.
        internal virtual void ResetEngineState() => destroyed = false;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) EngineHost.Refresh(mb);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition, _localScale = Vector3.one, _localEuler;

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localEuler; set => _localEuler = Normalize(value); }

        internal static Vector3 Normalize(Vector3 e) => new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
        static float Wrap(float a)
        {
            a %= 360f;
            if (a < 0) a += 360f;
            return a >= 360f ? a - 360f : a;
        }
        static bool FlatZ(Vector3 e) => e.x == 0 && e.y == 0;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        internal Rotation worldRotation => _parent == null ? Rotation.Euler(_localEuler) : _parent.worldRotation * Rotation.Euler(_localEuler);
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _parent.worldRotation * Vector3.Scale(_parent.lossyScale, _localPosition);
            set => _localPosition = _parent == null ? value : Div(_parent.worldRotation.Inverse * (value - _parent.position), _parent.lossyScale);
        }

        public Vector3 eulerAngles
        {
            get
            {
                if (_parent == null) return _localEuler;
                var pe = _parent.eulerAngles;
                if (FlatZ(pe) && FlatZ(_localEuler)) return Normalize(new Vector3(0, 0, pe.z + _localEuler.z));
                return worldRotation.ToEuler();
            }
            set
            {
                if (_parent == null) { localEulerAngles = value; return; }
                var pe = _parent.eulerAngles;
                localEulerAngles = FlatZ(pe) && FlatZ(value) ? new Vector3(0, 0, value.z - pe.z)
                    : (_parent.worldRotation.Inverse * Rotation.Euler(value)).ToEuler();
            }
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            if (FlatZ(_localEuler) && xAngle == 0 && yAngle == 0)
                localEulerAngles = new Vector3(0, 0, _localEuler.z + zAngle);
            else
                _localEuler = (Rotation.Euler(_localEuler) * Rotation.Euler(new Vector3(xAngle, yAngle, zAngle))).ToEuler();
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (var t = p; t != null; t = t._parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a Transform a child of itself or of its children."); return; }
            Vector3 wp = position, we = eulerAngles, ws = lossyScale;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                eulerAngles = we;
                _localScale = p == null ? ws : Div(ws, p.lossyScale);
            }
            if (gameObject != null) EngineHost.RefreshTree(gameObject);
        }

        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Enumerates a snapshot taken here, so children added or removed during the loop do not
        /// change what it visits. Unity's enumerator walks the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Hands place, hierarchy and local values over to a replacement transform.
        internal void MoveInto(Transform t)
        {
            t._parent = _parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
            foreach (var c in children) { c._parent = t; t.children.Add(c); }
            children.Clear();
            t._localPosition = _localPosition;
            t._localScale = _localScale;
            t._localEuler = _localEuler;
        }

        internal void CopyLocal(Transform from)
        {
            _localPosition = from._localPosition;
            _localScale = from._localScale;
            _localEuler = from._localEuler;
            if (this is RectTransform r && from is RectTransform f) { r.anchorMin = f.anchorMin; r.anchorMax = f.anchorMax; }
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }

    // Instantiate: deep copy of a GameObject tree, references inside the tree pointing at the copies.
    internal static class Cloner
    {
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
            EngineHost.RefreshTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { active = src.active };
            if (src.transform is RectTransform) go.UseRectTransform();
            go.transform.CopyLocal(src.transform);
            go.transform._parent = parent;
            parent?.children.Add(go.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                // The copy comes from MemberwiseClone, so every field is carried over, including
                // private and non-serialized ones, and RemapFields later rewrites every field.
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // field initializers.
                var copy = (Component)c.CloneAsset();
                copy.ResetEngineState();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void RemapFields(Component copy, Dictionary<Object, Object> map)
        {
            for (var t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(copy);
                    if (v != null) f.SetValue(copy, Remap(v, map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case UnityEvent e:
                    return e.CloneWith(o => (Object)Remap(o, map));
                case Navigation n:
                    n.selectOnUp = (Selectable)Remap(n.selectOnUp, map);
                    n.selectOnDown = (Selectable)Remap(n.selectOnDown, map);
                    n.selectOnLeft = (Selectable)Remap(n.selectOnLeft, map);
                    n.selectOnRight = (Selectable)Remap(n.selectOnRight, map);
                    return n;
                case Array a:
                    var arr = (Array)a.Clone();
                    if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                        for (int i = 0; i < arr.Length; i++) if (arr.GetValue(i) != null) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(v.GetType(), list);
                    if (typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                        for (int i = 0; i < copy.Count; i++) if (copy[i] != null) copy[i] = Remap(copy[i], map);
                    return copy;
                default:
                    return v;
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;
        public RequireComponent(Type requiredComponent) { Types = new[] { requiredComponent }; }
        /// <summary>
        /// Only one-type and two-type forms exist in this stub. Unity's RequireComponent also has a
        /// three-type constructor.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { Types = new[] { requiredComponent, requiredComponent2 }; }
    }
}
