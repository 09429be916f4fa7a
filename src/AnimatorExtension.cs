using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Queries on the state playing in the animator's base layer.
    /// </summary>
    public static class AnimatorExtension
    {
        public static bool CurrentAnimatorInfoNameIs(this Animator anim, string stateName)
        {
            return anim.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        /// <summary>
        /// True once the state with this hash (short name or full path) is playing and has reached
        /// normalizedTime (1 = one full play).
        /// </summary>
        public static bool IsCompleted(this Animator anim, int stateHash, float normalizedTime)
        {
            var info = anim.GetCurrentAnimatorStateInfo(0);
            return (info.shortNameHash == stateHash || info.fullPathHash == stateHash) && info.normalizedTime >= normalizedTime;
        }
    }
}
