/*
 * Places and animates the player character around the rolling ball. Update samples the ball's
 * displacement every fourth frame to get a heading, eases a smoothed rotation toward it during
 * play, and stands the player behind the ball at encoreMain.playerDistance (0.65 in record mode).
 * The same per-frame velocity rolls skinMesh and compGroup and drives the animator's Speed
 * parameter. Outside record mode, new-game and revive events restore the visuals, and the end
 * popup plays Win or Lose.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
namespace ETModel.Encore
{
    public class EncoreSub_ManMove : EncoreSub
    {
        Vector3 last;
        Vector3 cLast;
        [Header("配置")]
        float lerpSmoother = 10;
        Quaternion targetRotate;
        Quaternion tempRotate;
        float timer = 0;
        int counter = 0;
        public bool isRecord = false;

        private EncoreSub_Move move;
        private Vector3 targetSpeed;

        public Transform player => encoreMain.player;
        public Animator playerAnim => encoreMain.playerAnim;
        
        private void Start()
        {
            tempRotate = Quaternion.identity;
            move = encoreMain.GetComponent<EncoreSub_Move>();
            targetRotate = Quaternion.identity;
            last = cLast = rb.position;
            if (!isRecord)
            {
                Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnEndPop);
                Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, (_) => OnNew());
                Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this,(_) => OnNew());
            }
        }

        private void OnNew()
        {
            encoreMain.skinMesh.GetComponent<MeshRenderer>().enabled = true;
            playerAnim.SetBool("Lose", false);
            animSub?.Dispose();
            // TimerFrame(1, 30) ticks after one frame and then every 30 frames. Only ticks 0 to 5
            // pass, so the animator's local pose is reset six times. The previous subscription is
            // disposed so that restarts don't stack.
            animSub = Observable.TimerFrame(1, 30).Where((x) => x < 6)
                .Subscribe((x) =>
                {
                    playerAnim.transform.localPosition = Vector3.zero;
                    playerAnim.transform.localRotation = Quaternion.identity;
                });
        }

        private void OnEndPop(AllDelegate.GameEndUIPop obj)
        {
            playerAnim.SetFloat("Speed", 0f);
            if (obj.isWin)
            {
                encoreMain.skinMesh.GetComponent<MeshRenderer>().enabled = false;
                playerAnim.SetTrigger("Win");
            }
            else
            {
                playerAnim.SetBool("Lose", true);
            }
        }

        float animSpeed;
        IDisposable animSub;

        private void Update()
        {
            timer += Time.deltaTime;
            counter++;
            // The heading is recomputed only on every fourth frame, from the displacement since
            // the last sample divided by the accumulated time, which smooths single-frame jitter.
            if (counter > 3)
            {
                var tempSpeed = rb.position - cLast;
                cLast = rb.position;
                Vector3 speed = tempSpeed / timer;
                float rad = VectorHelper.ClockWiseAngleBetween(Vector3.right, speed.normalized);
                targetRotate = Quaternion.Euler(0f, rad, 0f);
                timer = 0;
                counter = 0;
            }
            var target = rb.position - last;
            targetSpeed = target / Time.deltaTime;
            last = rb.position;
            // Per-frame velocity becomes Euler increments about world x and z, perpendicular to
            // travel, so the mesh appears to roll; the factor is divided by MathfHelper.Root of
            // the ball's x scale.
            Vector3 offset = -540f * targetSpeed / 3.1415927f / MathfHelper.Root(transform.localScale.x, 1.5f) * Time.deltaTime;
            encoreMain.skinMesh.Rotate(new Vector3(-offset.z, 0, offset.x), Space.World);
            encoreMain.skinMesh.localScale = transform.localScale;
            // With playerDistance 0.65 the player matches the ball's scale; at 1.3 it is half that
            // size.
            encoreMain.player.localScale = transform.localScale / (encoreMain.playerDistance / 0.65f);
            encoreMain.compGroup.Rotate(new Vector3(-offset.z, 0, offset.x), Space.World);
            if (Game.SingletonMgrComp.IsInGaming)
            {
                // Outside play the smoothed heading is frozen.
                tempRotate = Quaternion.Lerp(tempRotate, targetRotate, lerpSmoother * Time.deltaTime);
            }
            Vector3 playerPos;
            if (isRecord)
            {
                playerPos = rb.position - tempRotate * Vector3.right * 0.65f;
            }
            else
            {
                playerPos = rb.position - tempRotate * Vector3.right * encoreMain.playerDistance - new Vector3(0, 0, 0);
            }

            // Player height is capped at 0.
            playerPos.y = Mathf.Clamp(playerPos.y, int.MinValue, 0f);
            player.transform.position = playerPos;

            // The +90 degree yaw offset turns the model relative to a heading that is measured
            // from world x.
            player.transform.localRotation = Quaternion.Euler(new Vector3(tempRotate.eulerAngles.x,tempRotate.eulerAngles.y + 90f, tempRotate.z));
            animSpeed = Mathf.Lerp(animSpeed, targetSpeed.magnitude, 10f * Time.deltaTime);
            // Without an EncoreSub_Move on encoreMain, the top speed defaults to 8.
            var topSpeed = move == null
                ? 8
                : move.z最大速度;
            if (Game.SingletonMgrComp.IsInGaming)
            {
                if (playerAnim)
                {
                    // Speed is 0 when the animation speed is below 0.1. Otherwise it is 0.5 plus a
                    // root of the speed relative to a third of topSpeed, so at topSpeed / 3 the
                    // root's argument is exactly 1.
                    playerAnim.SetFloat("Speed",
                        animSpeed < 0.1f ? 0 : 0.5f + MathfHelper.Root(Mathf.Abs(animSpeed) * 3 / topSpeed, 2f));
                }
            }
            else
            {
                playerAnim.SetFloat("Speed", 0f);
            }
        }
    }
}
