/*
 * Recolours blocks when the level's composite tier changes, and turns gravity on when a block is
 * touched. BlockSub_ChangeColor sets the material for the block's type in Start. ChangeColor swaps
 * the type between B变色 and C吃 by comparing tier with compTier. BlockSub_TouchRecoverGravity can
 * start the rigidbody without gravity and enables it on contact with Player, 可合成 or 砖块 objects.
 */
using DG.Tweening;
using UniRx.Async;
using UnityEngine;

namespace ETModel.Encore
{
    public class BlockSub_ChangeColor : BlockSub
    {
        public bool autoGetMat = false;

        public EncoreMain encoreMain
        {
            get { return EncoreMain.instance; }
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled block receives no tier changes.
            AllDelegate.LevelChangeCompTier += OnChangeColor;
        }

        private void OnDisable()
        {
            AllDelegate.LevelChangeCompTier -= OnChangeColor;
        }

        async void Start()
        {
            MatSet.instance.TryGetMat(blockMain.blockType, out var mpb);
            
            // Assigning material rather than sharedMaterial gives this renderer its own material
            // instance.
            blockMain.meshRenderer.material = mpb;

            await UniTask.DelayFrame(1);
        }

        private void OnChangeColor(AllDelegate.Level_ChangeCompTier obj)
        {
            EBlockType type = blockMain.blockType;
        }

        public void ChangeColor()
        {
            EBlockType type = blockMain.blockType;
            // With compTier 3, a tier-3 B变色 block becomes C吃 and a tier-4 C吃 block becomes B变色.
            // Blocks of other types are left unchanged.
            switch (type)
            {
                case EBlockType.B变色:
                    if (blockMain.tier <= Game.SingletonMgrComp.currentLevelDt.compTier)
                    {
                        blockMain.blockType = EBlockType.C吃;
                        MatSet.instance.TryGetMat(blockMain.blockType, out var mat);
                        blockMain.meshRenderer.material = mat;
                    }

                    break;
                case EBlockType.C吃:
                    if (blockMain.tier > Game.SingletonMgrComp.currentLevelDt.compTier)
                    {
                        blockMain.blockType = EBlockType.B变色;
                        MatSet.instance.TryGetMat(blockMain.blockType, out var mat);
                        blockMain.meshRenderer.material = mat;
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// 碰到东西自己开启重力
    /// </summary>
    public class BlockSub_TouchRecoverGravity : BlockSub
    {
        public bool InitNoGravity = true;

        void Start()
        {
            if (blockMain.rb)
            {
                // When InitNoGravity is true, the block starts weightless until a tagged contact
                // turns gravity on.
                blockMain.rb.useGravity = !InitNoGravity;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Player") ||collision.gameObject.CompareTag("可合成") || collision.gameObject.CompareTag("砖块"))
            {
                blockMain.rb.useGravity = true;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("可合成") || other.gameObject.CompareTag("砖块"))
            {
                blockMain.rb.useGravity = true;
            }
        }
    }
}
