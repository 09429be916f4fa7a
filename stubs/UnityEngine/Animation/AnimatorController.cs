// Stand-in for UnityEngine's AnimationClip, RuntimeAnimatorController and AnimatorOverrideController (engine replaced; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Settable here so that the assets the example builds can give each clip its length (seconds).
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        // The controller's graph, which the engine would load from the asset: states are named after their clips.
        public class Transition
        {
            public string from;      // null: from any state
            public string parameter; // a trigger, or a bool/int/float parameter equal to value; null: when the state has played once
            public float value = 1f;
            public string to;
        }

        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        public string defaultState = "";
        public List<Transition> transitions = new List<Transition>();

        public virtual AnimationClip[] animationClips { get => m_Clips; set => m_Clips = value ?? new AnimationClip[0]; }

        internal virtual RuntimeAnimatorController Graph => this;

        internal virtual float StateLength(string state)
        {
            foreach (var c in animationClips) if (c && c.name == state && c.length > 0) return c.length;
            return 1f;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] List<AnimationClip> m_Originals = new List<AnimationClip>();
        [SerializeField] List<AnimationClip> m_Overrides = new List<AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        internal override RuntimeAnimatorController Graph => m_Controller ? m_Controller.Graph : this;

        AnimationClip[] Originals => m_Controller ? m_Controller.animationClips : new AnimationClip[0];

        public AnimationClip this[AnimationClip original]
        {
            get { int i = m_Originals.IndexOf(original); return i >= 0 ? m_Overrides[i] : null; }
            set
            {
                if (System.Array.IndexOf(Originals, original) < 0) return;
                int i = m_Originals.IndexOf(original);
                if (i < 0) { m_Originals.Add(original); m_Overrides.Add(value); }
                else m_Overrides[i] = value;
            }
        }

        public AnimationClip this[string name]
        {
            get { foreach (var c in Originals) if (c && c.name == name) return this[c]; return null; }
            set { foreach (var c in Originals) if (c && c.name == name) this[c] = value; }
        }


        // Every clip of the base controller, with its override or null.
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var c in Originals) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this[c]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var kv in overrides) this[kv.Key] = kv.Value;
        }

        // The base controller's clips with their overrides in place.
        public override AnimationClip[] animationClips
        {
            get { var o = Originals; var r = new AnimationClip[o.Length]; for (int i = 0; i < o.Length; i++) r[i] = this[o[i]] ?? o[i]; return r; }
            set { }
        }

        internal override float StateLength(string state)
        {
            foreach (var c in Originals)
                if (c && c.name == state) { var clip = this[c] ?? c; return clip.length > 0 ? clip.length : 1f; }
            return 1f;
        }
    }
}
