// Stand-in for UnityEngine's Object (engine replaced; see README): fake-null, Destroy, Instantiate, Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = --s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;
        public HideFlags hideFlags { get; set; }
        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored here; Unity refuses to destroy an asset unless allowDestroyingAssets
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object is handled here by marking the root of its hierarchy; Unity accepts only
            // root GameObjects or components on them and logs a warning for anything else.
            if (go) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Destroyed || go.isAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
            }
            return list.ToArray();
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy;
                try { copy = (Object)Activator.CreateInstance(original.GetType(), true); CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance)); }
                catch (MissingMethodException)
                {
                    // Every field is copied shallowly here, non-serialized ones included; Unity's
                    // Instantiate copies only serialized data.
                    copy = (Object)original.MemberwiseClone();
                    typeof(Object).GetField(nameof(m_InstanceID), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, --s_NextId);
                }
                copy.hideFlags = original.hideFlags;
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Wake();
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root;
            EngineLoop.s_Suspend++;
            try
            {
                root = CloneTree(srcGo, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                root.name = srcGo.name + "(Clone)";
                var t = root.transform;
                if (pos.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = pos.Value; t.rotation = rot.Value;
                }
                else if (parent != null)
                {
                    if (worldStays) { var src = srcGo.transform; t.SetParent(parent, false); t.position = src.position; t.rotation = src.rotation; }
                    else t.SetParent(parent, false);
                }
            }
            finally { EngineLoop.s_Suspend--; }
            if (root.IsLive) GameObject.Propagate(root, true);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var st = src.transform;
            var go = new GameObject(src.name, st is RectTransform);
            map[src] = go; map[st] = go.transform;
            go.m_ActiveSelf = src.m_ActiveSelf; go.tag = src.tag; go.layer = src.layer; go.hideFlags = src.hideFlags;
            st.CopyTo(go.transform);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(d);
                if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
                map[c] = d; pairs.Add((c, d));
            }
            foreach (var child in st.m_Children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new();
        static FieldInfo[] CopiedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))) list.Add(f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in CopiedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null value stays null here; Unity's serializer turns a null field of a
                // serializable class type into a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return r;
                    }
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 10) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v; var r = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var e in src) r.Add(CopyValue(e, map, depth));
                return r;
            }
            // Dictionaries are copied entry by entry here; Unity does not serialize dictionaries,
            // so a clone's dictionary field holds only what its constructor gives it.
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) r[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
                return r;
            }
            // The copy keeps the value's runtime type; Unity serializes a plain class field by its
            // declared type, so a derived instance comes back as the base type.
            if ((t.IsSerializable || t.Assembly == typeof(Object).Assembly) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var r = Activator.CreateInstance(t, true);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }
    }
}
