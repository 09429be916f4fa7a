/*
 * Defines the block sub-component base and the animated block sub. Each BlockSub finds its
 * BlockMain in Awake and registers in the main's sub table, then unregisters on destroy.
 * BlockSub_Anim keeps the block kinematic under its Animator until something hands it to physics:
 * a tagged collision, staying in a HoleTrigger, or OnTriggerEnd. Trigger blocks work the other
 * way: they start under physics and switch to the animator once the player comes within
 * triggerDistance. When the block is composited, the sub removes itself and its Animator.
 */
using System;
using ETModel.Common;
using Sirenix.OdinInspector;
using UniRx.Async;
using UnityEngine;
using Timer = System.Timers.Timer;

namespace ETModel.Encore
{
    public interface IBlockMain : IMain<IBlockSub>
    {
    }

    public interface IBlockSub : ISub<IBlockMain>
    {
    }

    [RequireComponent(typeof(BlockMain))]
    [ScrptsOrder(EScriptsOrder.LevelFragMain, -1)]
    public abstract class BlockSub : NeeMono, IBlockSub
    {
        protected Rigidbody rb
        {
            get { return blockMain.rb; }
        }

        public IBlockMain Main { get; set; }

        [ShowInInspector]
        protected BlockMain blockMain
        {
            get { return Main as BlockMain; }
        }

        protected void Awake()
        {
            // RequireComponent guarantees a BlockMain here, and registration uses this sub's
            // concrete type.
            Main = GetComponent<BlockMain>();
            (Main as BlockMain).AddSub<BlockSub>(this);
        }

        protected override void OnDestroy()
        {
            (Main as BlockMain).RemoveSub<BlockSub>(this);
            base.OnDestroy();
        }
    }

    /// <summary>
    ///  动画方块 默认动画鸡
    /// </summary>
    public class BlockSub_Anim : BlockSub
    {
        public Animator anim;

        [Header("默认动画")] public bool isIdleDefault = true;

        public float speed = 1;

        [Header("触发动画")] public bool hasTriggerAnim;

        /// <summary>
        /// Hands the block from the animator to physics, unless it is composited, collected or
        /// fevered.
        /// </summary>
        public void OnTriggerEnd()
        {
            // Composited and collected blocks are left alone, and fevered ones keep the kinematic
            // state Fever gave them.
            if (blockMain.isComposited || blockMain.isCollected)
                return;
            if (anim && rb && !blockMain.isFevered)
            {
                anim.enabled = false;
                rb.isKinematic = false;
            }
        }

        /// <summary>
        /// Values of 0 or less are replaced in Start by the configured animTriggerDis.
        /// </summary>
        public int triggerDistance;
        private bool isTriggered;

        [Header("碰撞停止")] public bool onCollideStop = true;

        void OnCollisionEnter(Collision collision)
        {
            if (blockMain.isComposited || blockMain.isCollected)
                return;
            if (onCollideStop)
            {
                if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("可合成") || collision.gameObject.CompareTag("砖块"))
                {
                    if (anim && rb && !blockMain.isFevered)
                    {
                        anim.enabled = false;
                        rb.isKinematic = false;
                    }
                }
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (blockMain.isComposited || blockMain.isCollected)
                return;
            if (other.gameObject.CompareTag("HoleTrigger"))
            {
                if (anim && rb && !blockMain.isFevered)
                {
                    anim.enabled = false;
                    rb.isKinematic = false;
                }
            }
        }

        public float delayIdle = 0;

        protected override void OnDestroy()
        {
            blockMain.onComposited -= OnComposited;
            base.OnDestroy();
        }

        void Start()
        {
            // Marks the rigidbody as animator-owned, so BlockMainMgr.EnableRb leaves it kinematic.
            blockMain.isRbByAnim = true;
            Game.delegateMgr.Sub<FollowMove>(this, OnPlayerClsose);
            blockMain.onComposited += OnComposited;

            if (this.anim)
            {
                anim.speed = speed;
            }
            else
            {
                anim = GetComponent<Animator>();
                anim.speed = speed;
            }

            // Trigger blocks begin under physics and wait for the player; all others start
            // animated and kinematic.
            if (hasTriggerAnim && !blockMain.isFevered)
            {
                if (anim && rb)
                {
                    anim.enabled = false;
                    rb.isKinematic = false;
                }

                triggerDistance = triggerDistance <= 0
                    ? Game.SingletonMgrComp.m_gameCommonConfig.animTriggerDis
                    : triggerDistance;
            }
            else if (anim && rb && !blockMain.isFevered)
            {
                anim.enabled = true;
                rb.isKinematic = true;
            }

              Idle();
        }

        async void Idle()
        {
            if (isIdleDefault)
            {
                // The Idle trigger is set after delayIdle seconds, which is 0 by default.
                await UniTask.Delay(TimeSpan.FromSeconds(this.delayIdle));
                anim?.SetTrigger("Idle");
            }
        }

        private void OnPlayerClsose(FollowMove obj)
        {
            if (blockMain.isComposited || blockMain.isCollected)
                return;
            // isTriggered makes this fire only once. On the first FollowMove with the block less
            // than triggerDistance ahead of maxTran, it hands the block back to the animator and
            // sets Trigger.
            if (hasTriggerAnim && !isTriggered && transform.position.x - obj.maxTran.x < triggerDistance && anim && rb && !blockMain.isFevered)
            {
                isTriggered = true;
                anim.enabled = true;
                rb.isKinematic = true;
                anim?.SetTrigger("Trigger");
            }
        }

        void OnComposited()
        {
            if (anim)
            {
                // Destroying this sub also unregisters it from the main, through OnDestroy.
                Destroy(this);
                Destroy(anim);
            }
        }
    }
}
