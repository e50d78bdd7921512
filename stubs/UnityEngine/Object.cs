// Stand-in for Unity's scene objects (UnityEngine.Object, GameObject, Component, Transform, RectTransform):
// hierarchy, activation, components, Instantiate/Destroy and the null-equality of destroyed objects, as Unity documents them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// Only GameObjects and components can be cloned in this stub, and anything else throws;
        /// Unity's Instantiate also clones other Objects such as ScriptableObjects.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => Player.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Player.Clone(original, parent);
        // Destruction happens at the end of the current frame.
        public static void Destroy(Object obj) { if ((object)obj != null) Player.pendingDestroy.Add(obj); }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Player.SceneComponents().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => Player.SceneComponents().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, live, prefab;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        internal GameObject(string name, bool rect, bool active)
        {
            m_Name = name;
            m_Active = active;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.go = this;
            components.Add(m_Transform);
            Player.roots.Add(this);
            Player.Refresh(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.parentT == null || m_Transform.parentT.go.activeInHierarchy);
        internal bool InScene => !destroyed && (m_Transform.parentT == null ? !prefab : m_Transform.parentT.go.InScene);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Player.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(m_Transform is RectTransform) ? Player.MakeRect(this) : m_Transform;
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            var component = AddRaw(type);
            if (component is Behaviour behaviour && live) Player.Activate(behaviour);
            return component;
        }
        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            if (component is Behaviour behaviour) Player.behaviours.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        // Depth first, this object first; inactive objects only when asked for.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in m_Transform.children.ToArray())
                foreach (var descendant in child.go.Tree(includeInactive)) yield return descendant;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.parentT)
                if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T found) return found;
            return default;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Player.SceneObjects().FirstOrDefault(g => g.m_Tag == tag);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.m_Transform;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go.name;
        internal override void SetName(string value) => go.name = value;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 m_Position;

        public Vector3 position { get => m_Position; set => m_Position = value; }
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;

        // A path of child names separated by '/', each looked up among direct children.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.go.name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);
        /// <summary>
        /// worldPositionStays is ignored and position is never adjusted, because this stub keeps
        /// one position per object. In Unity, position is in world space, and reparenting keeps
        /// either the world position or the local one.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) => Player.Reparent(this, parent);

        IList Siblings => parentT != null ? (IList)parentT.children : Player.roots;
        object Self => parentT != null ? this : (object)go;
        public void SetAsLastSibling() { var s = Siblings; if (s.Contains(Self)) { s.Remove(Self); s.Add(Self); } }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        // Corners relative to the anchors; setting one moves that corner only.
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        public Rect rect { get { var s = Size(); return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }

        // The parent's size spread over the anchors plus sizeDelta; a root canvas covers the screen.
        internal Vector2 Size()
        {
            if (parentT is RectTransform p)
            {
                var ps = p.Size();
                return new Vector2(ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
            }
            var canvas = go.GetComponent<Canvas>();
            return canvas != null ? new Vector2(Screen.width / canvas.scaleFactor, Screen.height / canvas.scaleFactor) : sizeDelta;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Unity's RequireComponent also has constructors taking two or three types; this one takes
        /// one, and AddComponent reads only m_Type0.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
