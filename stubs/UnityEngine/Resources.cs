// Stand-in for UnityEngine's Resources, ScriptableObject and AsyncOperation (engine replaced): assets come from a
// registry the host fills (Resources.Register) and from data files <app>/Resources/<path>.json whose "$type"
// names a ScriptableObject class; the other members are its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Load looks in the host registry first and falls back to a JSON data file. That file is
    /// parsed once into a ScriptableObject, cached by normalized path, and woken with Awake then
    /// OnEnable. LoadAsync only queues a ResourceRequest, and CompletePending finishes every queued
    /// operation at once. So an asynchronous load completes on the next frame, not in the
    /// background as in Unity.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) =>
            Resources.FindType(className) is Type t ? CreateInstance(t) : null;
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }
        internal void Wake() { Call("Awake"); Call("OnEnable"); }
        void Call(string name)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        /// <summary>
        /// Jumps from 0 straight to 1, unlike Unity, which reports partial progress while the
        /// operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// Only stored: queued operations complete in the order they were queued, whatever their
        /// priority, unlike Unity, which uses it to order background loads.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        internal virtual void Complete()
        {
            if (isDone) return;
            isDone = true;
            var c = m_Completed; m_Completed = null;
            if (c != null)
                foreach (Action<AsyncOperation> h in c.GetInvocationList())
                    try { h(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string m_Path;
        internal Type m_Type;
        Object m_Asset;
        public Object asset => isDone ? m_Asset : (m_Asset = Resources.Load(m_Path, m_Type));
        internal override void Complete() { m_Asset ??= Resources.Load(m_Path, m_Type); base.Complete(); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registry = new();
        static readonly Dictionary<string, Object> s_DataCache = new();
        static readonly List<AsyncOperation> s_Pending = new();

        static string Norm(string path) => Path.ChangeExtension(path.Replace('\\', '/').Trim('/'), null);
        static string DataRoot => Path.Combine(AppContext.BaseDirectory, "Resources");

        // Stand-in API: the host registers the assets (prefabs, panels) the engine would serve. A GameObject goes
        // into the asset database: it leaves the scene (no messages, not found by Find) and is cloned by Instantiate.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && go.transform.parent == null && !go.m_IsAsset)
            {
                bool live = go.IsLive;
                go.m_IsAsset = true;
                if (live) GameObject.Propagate(go, false);
            }
            s_Registry[Norm(path)] = asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (s_Registry.TryGetValue(path, out var a) && Match(a, type) is Object r) return r;
            return Match(LoadData(path), type);
        }
        static Object Match(Object a, Type type)
        {
            if (Object.IsNull(a)) return null;
            if (type.IsInstanceOfType(a)) return a;
            if (a is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            bool Under(string p) => path.Length == 0 || p == path || p.StartsWith(path + "/");
            var paths = new SortedSet<string>(s_Registry.Keys.Where(Under), StringComparer.Ordinal);
            var dir = Path.Combine(DataRoot, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
                    paths.Add(Norm(Path.GetRelativePath(DataRoot, f)));
            return paths.Select(p => Load(p, type)).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_Path = path, m_Type = type };
            s_Pending.Add(r);
            return r;
        }

        // Stand-in API for other stand-ins: completes the operation at the next frame's EarlyUpdate.
        public static void CompleteNextFrame(AsyncOperation op) => s_Pending.Add(op);
        internal static void CompletePending()
        {
            if (s_Pending.Count == 0) return;
            var ops = s_Pending.ToArray(); s_Pending.Clear();
            foreach (var op in ops) op.Complete();
        }
        internal static void ResetState() { s_Registry.Clear(); s_DataCache.Clear(); s_Pending.Clear(); }

        // ---- data files ----
        static Object LoadData(string path)
        {
            if (s_DataCache.TryGetValue(path, out var cached)) return cached;
            var file = Path.Combine(DataRoot, path + ".json");
            if (!File.Exists(file)) return null;
            var json = JsonNode.Parse(File.ReadAllText(file)) as JsonObject
                ?? throw new FormatException($"Resources/{path}.json is not a JSON object");
            var typeName = json["$type"]?.GetValue<string>();
            if (typeName == null) { Debug.LogWarning($"Resources/{path}.json has no \"$type\"; skipped"); return null; }
            // The name must be the full type name with its namespace, since each assembly in the
            // engine's load context is searched with Assembly.GetType.
            var type = FindType(typeName) ?? throw new TypeLoadException($"Resources/{path}.json: type {typeName} not found");
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Path.GetFileName(path);
            Fill(so, json);
            s_DataCache[path] = so;
            so.Wake();
            return so;
        }

        internal static Type FindType(string name)
        {
            // The game's assemblies are those loaded beside the engine (its load context).
            foreach (var asm in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies)
                if (asm.GetType(name) is Type t) return t;
            return null;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || type.IsValueType))
                        yield return f;
        }

        static void Fill(object target, JsonObject json)
        {
            foreach (var f in SerializedFields(target.GetType()))
                if (json.TryGetPropertyValue(f.Name, out var node)) f.SetValue(target, Convert(node, f.FieldType));
        }

        static object Convert(JsonNode node, Type t)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return node is JsonValue sv && sv.TryGetValue(out string s) ? s : node.ToJsonString();
            if (t.IsEnum)
            {
                var v = (JsonValue)node;
                return v.TryGetValue(out string name) ? Enum.Parse(t, name, true) : Enum.ToObject(t, v.GetValue<long>());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                var v = (JsonValue)node;
                if (t == typeof(bool)) return v.TryGetValue(out bool b) ? b : v.GetValue<double>() != 0;
                if (v.TryGetValue(out string str)) return System.Convert.ChangeType(str, t, System.Globalization.CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(v.GetValue<double>(), t);
            }
            // An asset reference is written as a resource path string and goes through Load. For
            // any other class or struct, a JSON array sets its public fields by position, and a
            // JSON object sets them by name.
            if (typeof(Object).IsAssignableFrom(t)) return Load(node.GetValue<string>(), t);
            if (t.IsArray)
            {
                var arr = (JsonArray)node; var r = Array.CreateInstance(t.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++) r.SetValue(Convert(arr[i], t.GetElementType()), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (JsonArray)node) list.Add(Convert(e, t.GetGenericArguments()[0]));
                return list;
            }
            var obj = Activator.CreateInstance(t, true);
            if (node is JsonArray values)
            {
                var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < values.Count && i < fs.Length; i++) fs[i].SetValue(obj, Convert(values[i], fs[i].FieldType));
            }
            else Fill(obj, (JsonObject)node);
            return obj;
        }
    }
}
