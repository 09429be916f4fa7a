/*
 * Plays the loss explosion when a game ends without settling: 50 pooled cubes burst out of the
 * ball, and a temporary copy of compGroup is made and its blocks are thrown apart. explodeTran
 * holds the latest copy so that a new game or a revive can destroy it early. Otherwise the copy
 * removes itself after five seconds, and each cube goes back to the pool after 3.5 seconds.
 */
using System;
using UniRx.Async;
using ETModel;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;

namespace ETModel.Encore
{
    public class EncoreSub_Explosion : EncoreSub
    {
        [SerializeField] private GameObject poolCubePrefab;
        
        private CubePool cubePool;

        private Transform explodeTran;

        private void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
            cubePool = new CubePool(poolCubePrefab.GetComponent<Misc_PoolCube>());
        }

        private void OnRevive(AllDelegate.GameStartRevive obj)
        {
            if (explodeTran != null)
            {
                Destroy(explodeTran.gameObject);
            }
        }

        private void OnGameNew(AllDelegate.GameStartNew obj)
        {
            if (explodeTran != null)
            {
                Destroy(explodeTran.gameObject);
            }
        }

        private async UniTask OnGameEnd(AllDelegate.GameEnd obj)
        {
            if (!obj.isToSettle)
            {
                SelfExplode();
                // LoseExplosion is started without being awaited, so the one-second delay below
                // runs alongside its five-second cleanup.
                LoseExplosion();
                await UniTask.Delay(1000);
            }
        }

        private void SelfExplode()
        {
            if (Game.GetMgr(out EncoreAudioMgrComp audioMgr))
            {
                audioMgr.TryPlay("fx_doh", true, 1f, 0.5f);
            }

            // Cubes spawn inside the collider bounds and are narrower vertically: with extents of
            // 1.2 on every axis, x and z range ±1 and y ranges ±0.4 around the ball.
            for (int i = 0; i < 50; i++)
            {
                var cube = cubePool.Rent();
                cube.OnBefore();
                cube.SetMat(EncoreMain.instance.skinMeshMat);
                var b = encoreMain.sphereCol.bounds.extents;
                cube.transform.position =
                    encoreMain.rb.position + new Vector3(UnityEngine.Random.Range(-b.x / 1.2f, b.x / 1.2f),
                        UnityEngine.Random.Range(-b.y / 3, b.y / 3),
                        UnityEngine.Random.Range(-b.z / 1.2f, b.z / 1.2f));

                // Force is multiplied by mass so every cube gets the same velocity change; the
                // origin sits 0.5 below the ball centre, pushing cubes upward, with a radius of
                // five x extents.
                cube.rb.AddExplosionForce(350f * cube.rb.mass, encoreMain.rb.position + Vector3.down * 0.5f, b.x * 5);
                ReturnToPoolLater(cube);
            }
        }

        private async void ReturnToPoolLater(Misc_PoolCube cube)
        {
            await UniTask.Delay(3500);
            cubePool.Return(cube);
        }

        private async UniTask LoseExplosion()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.HeavyImpact);
            // copy keeps this call's own clone, so the delayed Destroy targets it even after
            // explodeTran is replaced; if a revive or new game already destroyed it, Unity's null
            // check on copy skips the second Destroy.
            var copy = explodeTran = Instantiate(encoreMain.compGroup, encoreMain.transform.parent);
            explodeTran.gameObject.SetActive(true);
            foreach (var block in explodeTran.GetComponentsInChildren<BlockMain>())
            {
                BlowAway(block);
            }
            await UniTask.Delay(TimeSpan.FromSeconds(5));
            if (copy != null)
            {
                Destroy(copy.gameObject);
            }
        }

        private async void BlowAway(BlockMain block)
        {
            if (block.rb && block.col)
            {
                block.gameObject.tag = "Untagged";
                var brb = block.rb;
                // Each block becomes a free, drag-free rigidbody with its collider on; the force
                // follows two frames later, centred just below the ball with a radius of twice
                // compGroup's x scale.
                block.col.enabled = true;
                brb.isKinematic = false;
                brb.angularDrag = 0;
                brb.drag = 0;
                await UniTask.DelayFrame(2);
                brb.AddExplosionForce(400f * brb.mass, encoreMain.rb.position - new Vector3(0, 0.5f, 0),
                    encoreMain.compGroup.localScale.x * 2f);
            }
        }
    }
}
