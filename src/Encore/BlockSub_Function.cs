/*
 * Public methods for driving animated blocks. One class walks a block toward the player. The other
 * opens gravity, stops animators, plays clips, spawns thrown copies of a prefab and keeps a block
 * facing the player. Most of the methods that change physics or the animator return early once the
 * block is fevered, so they leave the kinematic state Fever set.
 */
using System.Collections;
using System.Collections.Generic;
using ETModel.Common;
using UniRx.Async;
using UnityEngine;

namespace ETModel.Encore
{
    public class BlockSub_Anim_FollowPlayer : MonoBehaviour
    {
        /// <summary>
        /// This is captured when the component is created, so EncoreMain.instance must already
        /// exist by then.
        /// </summary>
        EncoreMain player = EncoreMain.instance;

        private bool allowFollowPlayer;
        float speed = 2;

        public void _startFollow()
        {
            allowFollowPlayer = true;
        }

        public void _stopFollow()
        {
            allowFollowPlayer = false;
        }

        private void Update()
        {
            if (allowFollowPlayer)
            {
                transform.LookAt(player.transform);
                // Turns to face the player, then moves 2 units per second along its own forward
                // axis.
                transform.Translate(Vector3.forward * Time.deltaTime * speed, Space.Self);
            }
        }
    }

    public class BlockSub_Anim_Function : BlockSub
    {
        public void _SetSelfActive(string info)
        {
            Debug.Log(info);
            gameObject.SetActive(true);
        }

        public void _WakeUpSelfRB()
        {
            Debug.Log("叫醒服务");
            rb.WakeUp();
        }

        public void _打开重力()
        {
            if (blockMain.isFevered)
                return;
            Debug.Log("打开重力");
            this.rb.useGravity = true;
            this.rb.isKinematic = false;
        }

        public void _关闭动画鸡(Animator anim)
        {
            if (blockMain.isFevered)
                return;
            Debug.Log("关闭动画鸡");
            if (anim)
                anim.enabled = false;
        }

        public void _自由三连(Animator anim)
        {
            if (blockMain.isFevered)
                return;
            if (anim)
                anim.enabled = false;
            this.rb.useGravity = true;
            this.rb.isKinematic = false;
            this.rb.WakeUp();
        }

        public void _PlayAnim(string animName)
        {
            var anim = GetComponent<Animator>();
            anim?.Play(animName);
        }

        public GameObject prefab;

        public async void _fire()
        {
            EncoreMain player = EncoreMain.instance;
            if (prefab == null)
                return;
            int i = 0;
            int count = 2;
            while (i < count)
            {
                // this == null uses Unity's destroyed check, which ends the loop once the
                // component is gone after the frame wait.
                if (this == null)
                    return;
                // Two copies are made under the same parent. While the block is fevered, they are
                // instantiated but not launched.
                var bl = Instantiate(prefab, this.transform.parent).GetComponent<BlockMain>();
                if (!blockMain.isFevered)
                {
                    bl.gameObject.SetActive(true);
                    bl.transform.LookAt(player.transform);
                    await UniTask.DelayFrame(1);
                    bl.rb.useGravity = true;
                    bl.rb.isKinematic = false;
                    bl.rb.WakeUp();
                    // Launch speed is 5 units per second along the copy's forward direction, which
                    // faces the player.
                    bl.rb.velocity = bl.transform.TransformDirection(Vector3.forward * 5);
                }

                i++;
            }
        }


       


        private Coroutine _loockatC;
        public void _LookAt()
        {
            // Stopping the earlier coroutine keeps only one look-at loop running.
            if(_loockatC != null)
                StopCoroutine(_loockatC);
            _loockatC = StartCoroutine(_LookAtAcore());
        }

        IEnumerator _LookAtAcore()
        {
            EncoreMain player = EncoreMain.instance;
            // Runs every frame until it is stopped or the object is disabled or destroyed.
            while (true)
            {
                yield return null;
                this.transform.LookAt(player.transform);
            }
        }
    }
}
