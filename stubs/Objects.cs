// Stand-in for the Unity engine (objects, components, hierarchy), written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }
        public int GetInstanceID() => id;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        // a destroyed object equals null, as Unity's
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        /// <summary>
        /// Only the short type name is shown here, such as "Player (GameObject)", while Unity
        /// prints the namespace-qualified name, such as "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => EngineHost.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object =>
            (T)EngineHost.Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)EngineHost.Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)EngineHost.Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)EngineHost.Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)EngineHost.Clone(original, parent, false, true, position, rotation);
    }

    public sealed class GameObject : Object
    {
        string m_Name;
        internal bool m_Active = true;
        internal readonly List<Component> comps = new List<Component>();
        internal SceneData scene;   // kept the same over a whole hierarchy
        internal bool asset;

        public override string name { get => m_Name; set => m_Name = value; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

        public GameObject(string name = "New Game Object") : this(name, typeof(Transform), false) { }

        internal GameObject(string name, Type transformType, bool raw)
        {
            m_Name = name;
            asset = raw;
            if (!raw) scene = EngineHost.DefaultScene();
            EngineHost.all.Add(this);
            transform = (Transform)Activator.CreateInstance(transformType, true);
            EngineHost.Attach(this, transform);
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return ToRect();
            var c = (Component)Activator.CreateInstance(componentType, true);
            EngineHost.Attach(this, c);
            EngineHost.RefreshSelf(this);
            return c;
        }

        // replaces the Transform by a RectTransform, keeping the hierarchy
        RectTransform ToRect()
        {
            if (transform is RectTransform r) return r;
            Transform old = transform;
            var rt = new RectTransform { go = this, parentT = old.parentT, m_LocalPosition = old.m_LocalPosition, m_Rotation = old.m_Rotation, m_LocalScale = old.m_LocalScale };
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentT = rt;
            comps[comps.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        /// <summary>
        /// The whole string is compared with one object's name, so a name containing '/' is never
        /// split into a hierarchy path as Unity's GameObject.Find does.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.all)
                if (!g.destroyed && !g.asset && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) EngineHost.RefreshSelf(go); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine);
        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)EngineHost.FindMethod(GetType(), methodName)?.Invoke(this, null));
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopRoutine(this, routine);
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_Rotation = Quaternion.identity;
        internal Vector3 m_Euler;
        internal Vector3 m_LocalScale = Vector3.one;

        // rotation and scale take no part in positions
        public Vector3 position
        {
            get => parentT != null ? parentT.position + m_LocalPosition : m_LocalPosition;
            set => m_LocalPosition = parentT != null ? value - parentT.position : value;
        }
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        /// <summary>
        /// This reads and writes the same stored value as the local rotation, so parents' rotations
        /// are never composed in, unlike Unity, where rotation is the world rotation.
        /// </summary>
        public Quaternion rotation { get => m_Rotation; set => m_Rotation = value; }
        /// <summary>
        /// The getter returns the last angles stored here, so after rotation is assigned directly
        /// it still gives the old angles, unlike Unity, which derives them from the current
        /// rotation.
        /// </summary>
        public Vector3 localEulerAngles { get => m_Euler; set { m_Euler = value; m_Rotation = Quaternion.Euler(value); } }
        public Vector3 forward => m_Rotation * Vector3.forward;
        public Vector3 up => m_Rotation * Vector3.up;

        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parentT?.children.Remove(this);
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
                EngineHost.SetScene(go, p.go.scene, p.go.asset);
            }
            if (worldPositionStays) position = world;
            EngineHost.Refresh(go);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Clamp(index, 0, parentT.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (c.go.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        // by index over the live list, as Unity's enumerator
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta;
        public Vector2 anchoredPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// The rect is always centred with size sizeDelta, which matches Unity only when the
        /// anchors coincide and the pivot is at the centre; Unity takes both into account.
        /// </summary>
        public Rect rect => new Rect(m_SizeDelta * -0.5f, m_SizeDelta);
    }
}
