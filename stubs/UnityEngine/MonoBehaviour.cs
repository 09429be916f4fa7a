// Stand-in for UnityEngine's MonoBehaviour (engine replaced; message methods called by name through reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_OnEnabled;
        internal readonly List<Coroutine> m_Coroutines = new();

        internal override void OnEnabledChanged()
        {
            if (!m_Awoken || m_GameObject == null || !m_GameObject.IsLive || EngineLoop.s_Suspend > 0) return;
            if (m_Enabled && !m_OnEnabled) { m_OnEnabled = true; Send("OnEnable"); }
            else if (!m_Enabled && m_OnEnabled) { m_OnEnabled = false; Send("OnDisable"); }
        }
        internal void Activate()
        {
            if (!m_Awoken) { m_Awoken = true; Send("Awake"); }
            if (m_Enabled && !m_OnEnabled && !m_Destroyed && m_GameObject.IsLive) { m_OnEnabled = true; Send("OnEnable"); }
        }
        internal void Deactivate()
        {
            if (m_OnEnabled) { m_OnEnabled = false; Send("OnDisable"); }
            StopAllCoroutines();
        }

        // ---- message dispatch ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new();
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argc && !mi.ContainsGenericParameters) { m = mi; break; }
            return s_Methods[key] = m;
        }
        internal bool Send(string name) => Invoke(Find(GetType(), name, 0), null);
        internal bool Send(string name, object arg) => Invoke(Find(GetType(), name, 1), new[] { arg });
        bool Invoke(MethodInfo m, object[] args)
        {
            if (m == null) return false;
            try { m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
            catch (ArgumentException e) { Debug.LogException(e, this); }
            return true;
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.IsLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            EngineLoop.s_Coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new();
        internal bool m_Done;
        int m_ResumeFrame;
        double m_ResumeTime = -1;
        Coroutine m_WaitFor;
        AsyncOperation m_WaitOp;
        internal int m_Phase; // 0: update phase, 1: end of frame, 2: fixed update

        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_Owner = owner; m_Root = root; m_Stack.Push(root); }

        internal void Stop() { m_Done = true; m_Owner.m_Coroutines.Remove(this); }

        internal bool Ready(int phase)
        {
            if (m_Done || phase != m_Phase) return false;
            if (m_WaitFor != null) return m_WaitFor.m_Done;
            if (m_WaitOp != null) return m_WaitOp.isDone;
            if (m_ResumeTime >= 0) return Time.timeAsDouble >= m_ResumeTime - 1e-9;
            return Time.frameCount >= m_ResumeFrame;
        }

        internal void Step()
        {
            m_WaitFor = null; m_WaitOp = null; m_ResumeTime = -1; m_Phase = 0;
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Stop(); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    case Coroutine c: if (c.m_Done) continue; m_WaitFor = c; return;
                    case AsyncOperation op: if (op.isDone) continue; m_WaitOp = op; return;
                    case WaitForSeconds w: m_ResumeTime = Time.timeAsDouble + w.m_Seconds; return;
                    case WaitForEndOfFrame: m_Phase = 1; m_ResumeFrame = Time.frameCount; return;
                    case WaitForFixedUpdate: m_Phase = 2; m_ResumeFrame = Time.frameCount + 1; return;
                    default: m_ResumeFrame = Time.frameCount + 1; return;
                }
            }
        }
    }
}
