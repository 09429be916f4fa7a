// Stand-in for UnityEngine's Animator and AnimatorStateInfo (engine replaced; see README): a state holder. No pose is animated; the
// current state, its playback time and the parameters are kept and advanced once per frame (after Update), following the
// controller's transitions (see RuntimeAnimatorController); a controller without transitions (or none at all) takes the
// name of the last trigger set as the next state.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(string state, float normalizedTime, float length, float speed)
        {
            shortNameHash = Animator.StringToHash(state);
            fullPathHash = Animator.StringToHash("Base Layer." + state);
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.speed = speed;
        }
        public int shortNameHash { get; }
        public int fullPathHash { get; }
        public float normalizedTime { get; }
        public float length { get; }
        public float speed { get; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == shortNameHash || h == fullPathHash; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        [System.NonSerialized] string state;
        [System.NonSerialized] float stateTime;
        [System.NonSerialized] Dictionary<int, float> values;
        [System.NonSerialized] List<int> triggers;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; state = null; stateTime = 0; } }
        public float speed { get => m_Speed; set => m_Speed = value; }

        Dictionary<int, float> Values { get { Track(); return values ??= new Dictionary<int, float>(); } }
        List<int> Triggers { get { Track(); return triggers ??= new List<int>(); } }
        string State => state ??= m_Controller ? m_Controller.Graph.defaultState ?? "" : "";

        public void SetTrigger(string name) { int id = StringToHash(name); Triggers.Remove(id); Triggers.Add(id); }
        public void SetBool(string name, bool value) => Values[StringToHash(name)] = value ? 1 : 0;
        public void SetInteger(string name, int value) => Values[StringToHash(name)] = value;
        public void SetFloat(string name, float value) => Values[StringToHash(name)] = value;
        public float GetFloat(string name) => Get(name);
        float Get(string name) => Values.TryGetValue(StringToHash(name), out var v) ? v : 0;

        public void Play(string stateName) { Track(); Enter(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Track();
            float len = Length(State);
            // layerIndex is ignored in this stub, where Unity reports the given layer.
            // normalizedTime is stateTime over the state length, so a 2 s state played for 3 s
            // reads 1.5.
            return new AnimatorStateInfo(State, stateTime / len, len, m_Speed);
        }

        void Enter(string s) { state = s; stateTime = 0; }
        float Length(string s) => m_Controller ? m_Controller.StateLength(s) : 1f;

        // One step per frame: playback time moves on, then at most one transition is taken.
        void Step()
        {
            if (!isActiveAndEnabled) return;
            stateTime += Time.deltaTime * m_Speed;
            string from = State;
            var transitions = m_Controller ? m_Controller.Graph.transitions : null;
            if (transitions != null)
                foreach (var t in transitions)
                {
                    if (!string.IsNullOrEmpty(t.from) && t.from != from) continue;
                    if (t.to == from && string.IsNullOrEmpty(t.from)) continue;
                    int id = StringToHash(t.parameter);
                    // Unlike Unity, a transition here switches at once, with no blend time and no
                    // greater/less conditions. A transition without a parameter fires once the
                    // state has played its full length. A transition with a parameter fires when
                    // that trigger is pending or the parameter's value is exactly equal.
                    bool met = t.parameter == null ? stateTime >= Length(from) : Triggers.Contains(id) || (Values.TryGetValue(id, out var v) && v == t.value);
                    if (!met) continue;
                    Triggers.Remove(id);
                    Enter(t.to);
                    return;
                }
            if (Triggers.Count > 0 && (transitions == null || transitions.Count == 0))
            {
                if (names.TryGetValue(Triggers[Triggers.Count - 1], out var n)) Enter(n);
                Triggers.Clear();
            }
        }

        static readonly List<Animator> live = new List<Animator>();
        [System.NonSerialized] bool tracked;
        static Animator() { EngineLoop.ResetHooks += () => { foreach (var a in live) a.tracked = false; live.Clear(); }; }

        // An animator joins the per-frame update once the code first drives it.
        void Track()
        {
            if (tracked) return;
            tracked = true;
            live.Add(this);
            EngineLoop.AfterUpdate -= StepAll;
            EngineLoop.AfterUpdate += StepAll;
        }

        static void StepAll()
        {
            live.RemoveAll(a => a == null);
            foreach (var a in live.ToArray()) a.Step();
        }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        // CRC-32 of the UTF-8 name, as Unity hashes names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            int h = (int)~crc;
            lock (names) names[h] = name;
            return h;
        }
    }
}
