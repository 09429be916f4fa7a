/*
 * Captures the animator transform's local pose at Start and puts it back on OnReset.
 */
namespace ETModel
{
    using UnityEngine;
    public class PlayerAnimReset : NeeMono
    {

        public Animator anim;
        public Quaternion defaultRot;
        public Vector3 defaultPos;
        void Start()
        {
            // With no animator, or with the component disabled at Start, the serialized defaults
            // are kept.
            if (anim && enabled)
            {
                defaultPos = anim.transform.localPosition;
                defaultRot = anim.transform.localRotation;
            }
        }

        public void OnReset()
        {
            if (anim && enabled)
            {
                anim.transform.localPosition = defaultPos;
                anim.transform.localRotation = defaultRot;
            }
        }
    }
}
