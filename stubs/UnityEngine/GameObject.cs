// Stand-in for UnityEngine's GameObject (engine replaced; see README).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_IsAsset, m_DontDestroyOnLoad;
        int m_Layer;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            Attach(m_Transform);
            EngineLoop.s_Objects.Add(this);
        }

        // Stand-in API: a prefab root that lives in the asset database, not in the scene (no messages, not found by Find).
        // Parent children under it before adding their components; Instantiate clones it into the scene.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t))) { m_IsAsset = true };
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here; Unity rejects values outside 0 to 31 with an error.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        /// <summary>
        /// Any string is accepted here and null becomes Untagged; Unity throws for a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        /// <summary>
        /// Plain string comparison here; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => m_Tag == t;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Every non-asset object reports the active scene here, even one marked DontDestroyOnLoad,
        /// which Unity moves into a scene of its own.
        /// </summary>
        public Scene scene => isAsset ? default : SceneManager.GetActiveScene();
        internal bool isAsset { get { var t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.gameObject.m_IsAsset; } }
        internal bool IsLive => !m_Destroyed && activeInHierarchy && !isAsset;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool before = IsLive;
            m_ActiveSelf = value;
            if (IsLive != before) Propagate(this, !before);
        }

        // Sends Awake/OnEnable (becoming live) or OnDisable (leaving) through the subtree whose own activeSelf is set.
        internal static void Propagate(GameObject go, bool live)
        {
            if (EngineLoop.s_Suspend > 0 || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (live) { if (!go.IsLive) return; mb.Activate(); }
                    else mb.Deactivate();
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Propagate(child.gameObject, live);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.Register(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.ReplaceWith(new RectTransform());
                return m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var comp = (Component)Activator.CreateInstance(type, true);
            Attach(comp);
            if (comp is MonoBehaviour mb && IsLive && EngineLoop.s_Suspend == 0) mb.Activate();
            return comp;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_Transform.m_Children)
                if ((c = child.gameObject.GetComponentInChildren(type, includeInactive)) != null) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.AddRange(g.GetComponents(type));
                foreach (var ch in g.m_Transform.m_Children) Walk(ch.gameObject);
            }
            Walk(this);
            return list.ToArray();
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Destroyed || go.isAsset || !go.activeInHierarchy || go.name != parts[^1]) continue;
                var t = go.m_Transform.m_Parent; int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.gameObject.name == parts[i]; i--) t = t.m_Parent;
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here; Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.s_Objects.Where(g => !g.m_Destroyed && !g.isAsset && g.activeInHierarchy && g.m_Tag == tag).ToArray();
    }
}
