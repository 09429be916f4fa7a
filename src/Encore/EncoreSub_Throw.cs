/*
 * At game end with settlement, throws every live block in the sibling EncoreSub_Composite's list
 * forward with physics while the player's "Throw" animation flag is on. Blocks go out in batches.
 * After each batch the loop waits 750 ms and asks the level data to drop its experience slider, so
 * longer lists get more pauses. Each thrown block is also passed to the level data to remove its
 * experience. The static helpers use no instance state.
 */
namespace ETModel.Encore
{
    public class EncoreSub_Throw : EncoreSub
    {
        private EncoreSub_Composite EncoreSub_Composite;

        private System.Collections.Generic.LinkedList<BlockMain> compBlockList => this.EncoreSub_Composite.compBlockList;
        private UnityEngine.Animator playerAnim => this.encoreMain.playerAnim;

        private void Start()
        {
            this.EncoreSub_Composite = this.GetComponent<EncoreSub_Composite>();

            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
        }

        private async UniRx.Async.UniTask OnGameEnd(AllDelegate.GameEnd obj)
        {
            if (obj.isToSettle)
            {
                int counter = 0;
                this.playerAnim.SetBool("Throw", true);
                Log.Test($"Throw count : {compBlockList.Count / MathfHelper.Root(compBlockList.Count, 3.5f)}");
                foreach (var b in compBlockList)
                {
                    if (b)
                    {
                        counter++;
                        b?.gameObject?.SetActive(true);
                        ThrowBlock(b);
                        // The threshold is recomputed for every block from the current count.
                        // Because counter rises before the test, a batch holds the smallest whole
                        // number of blocks above the threshold.
                        if (counter > compBlockList.Count / MathfHelper.Root(compBlockList.Count, 3.5f))
                        {
                            counter = 0;
                            await UniRx.Async.UniTask.Delay(750);
                            Game.SingletonMgrComp.LevelDt_RemoveExpSlider();
                        }
                    }
                }
                WaitThrowEnd();
                await UniRx.Async.UniTask.Delay(300);
                this.playerAnim.SetBool("Throw", false);
                await UniRx.Async.UniTask.Delay(1200);

            }
        }

        internal static async void PlayThrowSound(int step)
        {
            await UniRx.Async.UniTask.Delay(600);
            EncoreAudioMgrComp audioMgr;
            if (Game.GetMgr(out audioMgr))
            {
                // Volume grows by 0.15 per step from 0.4, so a step of 4 gives 1.0.
                float v = 0.4f + (step * 0.15f);
                audioMgr.TryPlay("fx_oy3", true, v, 0.5f);
            }

            // The vibration plays even when no audio manager is found.
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.MediumImpact);
        }

        internal static async void ThrowBlock(BlockMain bl)
        {
            // A block without a Rigidbody or collider is skipped entirely, including the
            // experience removal.
            if (bl.rb && bl.col)
            {
                UnityEngine.Rigidbody r = bl.rb;
                bl.col.enabled = true;
                r.isKinematic = false;
                r.angularDrag = 0;
                r.drag = 0;
                if (r.position.y < 1)
                {
                    r.MovePosition(new UnityEngine.Vector3(r.position.x, 1, r.position.z));
                }
                // VelocityChange ignores mass and adds to the current velocity: 6.5 on x, between
                // 0 and 0.78 on y, and between -1.3 and 1.3 on z.
                r.AddForce(new UnityEngine.Vector3(1, UnityEngine.Random.Range(0f, 0.12f), UnityEngine.Random.Range(-0.2f, 0.2f)) * 6.5f, UnityEngine.ForceMode.VelocityChange);
                Game.SingletonMgrComp.LevelDt_RemoveExp(bl);
            }
        }

        internal static async void WaitThrowEnd()
        {
            await UniRx.Async.UniTask.Delay(3000);
        }
    }
}
