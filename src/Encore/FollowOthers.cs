/*
 * Moves this transform to follow another transform's position plus an offset, in the update
 * callback chosen by eType. Each axis is either scaled by its ratio (folllowByZero) or copied or
 * zeroed according to its flag. Because of ExecuteInEditMode it also follows in the editor. During
 * play, following happens only when always is set.
 */
namespace ETModel.Encore
{
    using UnityEngine;
    using UniRx.Async;
    using System.Collections.Concurrent;


    /// <summary>
    /// Update and LateUpdate also run outside play mode, so the early returns below only block
    /// following while playing.
    /// </summary>
    [ExecuteInEditMode]
    public class FollowOthers : NeeMono
    {
        [Header("设置")]
        public EType eType;
        public Transform follow;
        public Vector3 offseet;
        public bool forceFollowInEditor, folllowByZero;
        public float XRatio, YRatio, ZRatio;
        public bool followX = true;
        public bool followY = true;
        public bool followZ = true;
        public bool always;


        public enum EType { None, fixedupdate, update, lateupdate }


        /// <summary>
        /// Start clears forceFollowInEditor during play, so forced following through Update happens
        /// only in the editor.
        /// </summary>
        void Start()
        {
            if (Application.isPlaying)
                forceFollowInEditor = false;
        }

        void Update()
        {
            if (!always && Application.isPlaying) return;
            if (follow)
            {
                // forceFollowInEditor overrides eType, so Update follows even when eType is
                // lateupdate, fixedupdate or None.
                if (forceFollowInEditor || eType == EType.update)
                {
                    // With follow at (2,4,6), ratios (0.5,1,0) and offset (0,1,0), the result is
                    // (1,5,0).
                    if (folllowByZero)
                    {
                        var pos = follow.position;
                        transform.position = new Vector3(pos.x * XRatio, pos.y * YRatio, pos.z * ZRatio) + offseet;
                    }
                    else
                    {
                        // A disabled axis becomes 0 plus the offset, not this object's current
                        // value on that axis.
                        var pos = follow.position;
                        transform.position = new Vector3(followX ? pos.x : 0, followY ? pos.y : 0,
                            followZ ? pos.z : 0) + offseet;
                    }
                }
            }
        }

        private void LateUpdate()
        {
            if (!always && Application.isPlaying) return;
            if (follow && eType == EType.lateupdate)
            {
                if (folllowByZero)
                {
                    var pos = follow.position;
                    transform.position = new Vector3(pos.x * XRatio, pos.y * YRatio, pos.z * ZRatio) + offseet;
                }
                else
                {
                    var pos = follow.position;
                    transform.position = new Vector3(followX ? pos.x : 0, followY ? pos.y : 0,
                        followZ ? pos.z : 0) + offseet;
                }
            }
        }

        public void FixedUpdate()
        {
            // Unlike Update and LateUpdate, this returns whenever always is false, even outside
            // play mode.
            if (!always) return;

            if (follow && eType == EType.fixedupdate)
            {
                if (folllowByZero)
                {
                    var pos = follow.position;
                    transform.position = new Vector3(pos.x * XRatio, pos.y * YRatio, pos.z * ZRatio) + offseet;
                }
                else
                {
                    var pos = follow.position;
                    transform.position = new Vector3(followX ? pos.x : 0, followY ? pos.y : 0,
                        followZ ? pos.z : 0) + offseet;
                }
            }
        }
    }
}
