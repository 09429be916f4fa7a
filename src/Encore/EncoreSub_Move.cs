/*
 * Drives the ball's rigidbody from drag input on top of a forward scroll along world x. Drag
 * handlers turn screen drag into a capped horizontal target velocity, which FixedUpdate blends in
 * while dragging. FixedUpdate also adds the scroll speed j镜头速度 each step, keeps the ball at least
 * minOffset ahead of bp, and clamps its height. Update ramps the scroll speed toward j镜头最大速度,
 * whose modifier grows with the ball's lead over the camera and with the player's level. Fever
 * makes the body kinematic and forces full scroll speed until FeverEnd, and game lifecycle events
 * reset velocity, position and the kinematic flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using ETModel.Common;
using System;
using UniRx;
using UniRx.Async;
using Random = UnityEngine.Random;

namespace ETModel.Encore
{
    public class EncoreSub_Move : EncoreSub
    {
        #region 配置值

        public bool isFever;
        private float z最大速度Modifier = 1f;

        public float z最大速度
        {
            // Speed cap for drag input: the settings value times z最大速度Modifier.
            get { return settings.z最大速度 * z最大速度Modifier; }
        }

        public float h滑动力度
        {
            get { return settings.h滑动力度; }
        }

        private float s速度输入加成 = 1f;

        public float j镜头加速度
        {
            get { return settings.j镜头加速度; }
        }

        public float j镜头最大速度
        {
            // The scroll speed ceiling is the settings value times (1 + J镜头Modifier); fever sets
            // the modifier to 2, which triples it.
            get { return settings.j镜头最大速度 * (1 + J镜头Modifier); }
        }

        public float J镜头Modifier = 1f;
        
        /// <summary>
        /// Current forward scroll speed in units per second, added to the ball's x position every
        /// physics step during play.
        /// </summary>
        public float j镜头速度 = 1f;

        public float H后滑系数
        {
            get { return 3f; }
        }

        public float Z左右系数
        {
            get { return 1; }
        }

        /// <summary>
        /// During fever the ball may sit level with bp.
        /// </summary>
        public float minOffset => isFever ? 0f : settings.minOffset;

        #endregion

        public Transform player => encoreMain.player;

        /// <summary>
        /// bp's x position is the back limit: FixedUpdate keeps the ball at least minOffset in
        /// front of it.
        /// </summary>
        public Transform bp;

        #region 实时输入
        
        public Camera cam;
        /// <summary>
        /// The horizontal velocity the drag asks for; FixedUpdate lerps the rigidbody toward it
        /// only while isDraging.
        /// </summary>
        private Vector3 targetV;

        #endregion

        private bool isDraging;

        private Tween _t;

        private void Start()
        {
            cam = Camera.main;
            Game.delegateMgr.Sub<PlayerInputData>(this, OnDrag, "del_OnDrag");
            Game.delegateMgr.Sub<PlayerInputData>(this, OnBeginDrag, "del_OnBeginDrag");
            Game.delegateMgr.Sub<PlayerInputData>(this, OnEndDrag, "del_OnEndDrag");
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnMainMenu);
            Game.delegateMgr.Sub<AllDelegate.BeforeGameStart>(this, OnGameStartLose);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStartNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnEncoreRevive);
            Game.delegateMgr.Sub<AllDelegate.Level_LoseGenerate>(this, OnLoseGenerate);
            Game.delegateMgr.SubAcion(this, OnFeverEnd, "FeverEnd");
            Game.delegateMgr.Sub<EncoreSub_Fever>(this, OnFever, "Fever");
        }


        private void OnFever(EncoreSub_Fever obj)
        {
            // The body becomes kinematic, so FixedUpdate's MovePosition alone moves it. The
            // pre-fever scroll speed is saved for FeverEnd to restore.
            rb.isKinematic = true;
            targetV = Vector3.zero;
            isFever = true;
            camSpeedBeforeFever = j镜头速度;
            J镜头Modifier = 2f;
        }

        private float camSpeedBeforeFever;
        
        private void OnFeverEnd()
        {
            rb.isKinematic = false;
            // Modifier 0 only lasts a frame: Update recomputes it as soon as isFever is false.
            J镜头Modifier = 0f;
            isFever = false;
            targetV = Vector3.zero;
            rb.velocity = Vector3.zero;
            j镜头速度 = camSpeedBeforeFever;
            encoreMain.TryGetSub<EncoreSub_Wudi>(out var wudiSub);
            if (wudiSub)
            {
                wudiSub.SetWudi(1.2f);
            }
        }

        #region 游戏开始、死亡、结束

        private void OnLoseGenerate(AllDelegate.Level_LoseGenerate obj)
        {
            // The ball's parent object is hidden while isStart is true and shown again otherwise.
            if (obj.isStart)
            {
                transform.parent.gameObject.SetActive(false);
            }
            else
            {
                transform.parent.gameObject.SetActive(true);
            }
        }

        private async void OnEncoreRevive(AllDelegate.GameStartRevive obj)
        {
            rb.isKinematic = false;
            // The parent is deactivated while the ball is moved to the revive point, through both
            // the rigidbody and the transform, and it is reactivated five frames later.
            transform.parent.gameObject.SetActive(false);
            rb.velocity = Vector3.zero;
            targetV = Vector3.zero;
            rb.MovePosition(obj.positon);
            transform.position = obj.positon;
            await UniTask.DelayFrame(5);
            transform.parent.gameObject.SetActive(true);
            rb.isKinematic = false;
        }

        private async void OnGameStartLose(AllDelegate.BeforeGameStart obj)
        {
            // Only a start that follows a loss resets here: scroll speed drops to 0 and the ball
            // returns to LevelOnePosPlus. A start after a win is left to OnGameStartNew.
            if (obj.lastIsWin)
            {
                return;
            }
            j镜头速度 = 0f;
            rb.velocity = Vector3.zero;
            targetV = Vector3.zero;

            if (Game.GetMgr<LevelFragMgrComp>(out var levelMgr))
            {
                rb.MovePosition(levelMgr.LevelOnePosPlus);
                transform.position = levelMgr.LevelOnePosPlus;
            }

            await UniTask.Yield();
            rb.isKinematic = false;
        }

        private async void OnGameStartNew(AllDelegate.GameStartNew obj)
        {
            rb.isKinematic = false;
            isFever = false;
            // After a loss this handler only clears the kinematic and fever flags, leaving
            // repositioning to OnGameStartLose.
            if (!obj.lastIsWin)
            {
                return;
            }

            j镜头速度 = 1f;
            rb.velocity = Vector3.zero;
            targetV = Vector3.zero;
            // lastIsWin is always true at this point, so the lateral clamp always runs: with
            // roadWidth 10, the ball's z is pulled inside ±3.5.
            if (obj.lastIsWin || !Game.GetMgr<LevelFragMgrComp>(out var levelMgr))
            {
                var roadWidth = Game.SingletonMgrComp.m_gameCommonConfig.roadWidth;
                var roadLimit = roadWidth / 2 - 1.5f;
                if (Mathf.Abs(rb.position.z) > roadLimit)
                {
                    rb.MovePosition(new Vector3(rb.position.x, rb.position.y,
                        rb.position.z > 0 ? roadLimit : -roadLimit));
                }
            }

            // isKinematic is cleared again one frame after the MovePosition.
            await UniTask.Yield();
            rb.isKinematic = false;
        }

        private void OnMainMenu(AllDelegate.GameMainMenu obj)
        {
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            targetV = Vector3.zero;
            if (Game.GetMgr<LevelFragMgrComp>(out var levelMgr))
            {
                rb.MovePosition(levelMgr.LevelOnePosPlus);
            }
        }

        private void OnGameEnd(AllDelegate.GameEnd obj)
        {
            rb.velocity = Vector3.zero;
            targetV = Vector3.zero;
            // Only a settling end freezes the body; a losing end leaves it dynamic.
            if (obj.isToSettle)
            {
                rb.isKinematic = true;
            }
        }

        #endregion

        //投影
        void ProjMove(Vector2 pre, out Vector3 later)
        {
            var cameraEuler = cam.transform.rotation.eulerAngles;
            // Screen drag maps to world motion: drag y becomes forward x and drag x becomes
            // negative z, both scaled by 100. Lengths below 0.015 are a dead zone. Up to 3.5 the
            // length is remapped as 0.035 plus a clamped Root with 0.6, and above 3.5 with 1.75,
            // so both bands meet at length 3.5. A drag of (0, 0.01) becomes (1, 0, 0), length 1,
            // which falls in the middle band.
            later = new Vector3(pre.y * 100, 0, -pre.x * 100);
            if (later.magnitude < 0.015f)
            {
                later = Vector3.zero;
            }
            else if (later.magnitude < 3.5f)
            {
                later = later.normalized *
                        (0.035f + Mathf.Clamp(MathfHelper.Root(later.magnitude / 3.5f, 0.6f), 0f, 1f));
            }
            else
            {
                later = later.normalized *
                        (0.035f + Mathf.Clamp(MathfHelper.Root(later.magnitude / 3.5f, 1.75f), 0f, 1f));
            }

            later = later * s速度输入加成;
        }

        //投影
        void ProjRotate(Vector2 pre, out Vector3 later)
        {
            // Drag x maps to negative world x and drag y to negative world z.
            later = new Vector3(-pre.x, 0, -pre.y);
        }

        #region 输入监听

        private void OnEndDrag(PlayerInputData obj)
        {
            // A weak release stops horizontal motion outright; a stronger one keeps targetV, with
            // each component passed through MathfHelper.Root with 1.2.
            if (targetV.magnitude < 0.5f)
            {
                targetV = Vector3.zero;
                rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
            }
            else
            {
                targetV = new Vector3(MathfHelper.Root(targetV.x, 1.2f), MathfHelper.Root(targetV.y, 1.2f),
                    MathfHelper.Root(targetV.z, 1.2f));
            }

            // These lines write the shared physics material, so every collider using it sees
            // friction 0.8.
            encoreMain.sphereTrigger.sharedMaterial.dynamicFriction = 0.8f;
            encoreMain.sphereTrigger.sharedMaterial.staticFriction = 0.8f;
            isDraging = false;
        }

        private void OnBeginDrag(PlayerInputData obj)
        {
            isDraging = true;
            // Starting a drag drops the horizontal velocity and the old target but keeps the
            // vertical velocity.
            rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
            targetV = new Vector3(0f, rb.velocity.y, 0f);
        }

        private void OnDrag(PlayerInputData obj)
        {
            if (!Game.SingletonMgrComp.IsInGaming)
            {
                rb.velocity = Vector3.zero;
                return;
            }

            ProjMove(obj.direction, out var direction);
            if (direction != Vector3.zero)
            {
                if (direction.x < 0)
                {
                    // Backward drags (negative x) are tripled by H后滑系数; Z左右系数 is 1, so z is
                    // unchanged.
                    direction = new Vector3(direction.x * H后滑系数, direction.y, direction.z * Z左右系数);
                }
                else
                {
                    direction = new Vector3(direction.x, direction.y, direction.z * Z左右系数);
                }

                Vector3 dragVelocity = direction * h滑动力度;
                // Two caps keep motion under z最大速度. First the whole drag velocity is shortened to
                // 99% of the cap. Then the forward part is limited so that it plus the scroll
                // speed stays at 99% of the cap. With a cap of 8, a scroll of 5 and a drag x of 6,
                // x becomes (8 − 5) × 0.99 = 2.97.
                if (dragVelocity.x + j镜头速度 > z最大速度 || dragVelocity.magnitude > z最大速度)
                {
                    if (dragVelocity.magnitude > z最大速度)
                    {
                        dragVelocity = dragVelocity.normalized * z最大速度 * 0.99f;
                    }

                    if (dragVelocity.x + j镜头速度 > z最大速度)
                    {
                        dragVelocity.x = (z最大速度 - j镜头速度) * 0.99f;
                    }
                }

                targetV = dragVelocity;
            }
        }

        #endregion

        #region 更新速度与位置

        void FixedUpdate()
        {
            var r = encoreMain.sphereCol.radius * transform.localScale.y;
            // Any height above 1.25 times the scaled radius snaps back to one radius.
            if (rb.position.y > r * 1.25f)
            {
                rb.MovePosition(new Vector3(rb.position.x, r, rb.position.z));
            }
            // Velocity is steered only while the ball is at or above y = -1.
            if (rb.transform.position.y >= -1f)
            {
                if (isDraging)
                {
                    // Horizontal velocity eases toward targetV by 10 × fixedDeltaTime per step,
                    // which is 0.2 at a 0.02 s step. Upward vertical speed is capped at 0.1, while
                    // downward speed is kept.
                    rb.velocity = Vector3.Lerp(rb.velocity,
                        new Vector3(targetV.x, rb.velocity.y < 0.1f ? rb.velocity.y : 0.1f, targetV.z), 10 * Time.fixedDeltaTime);
                }
                if (isFever)
                {
                    rb.velocity = Vector3.zero;
                }
            }
            if (!Game.SingletonMgrComp.IsInGaming)
            {
                return;
            }

            // If the ball falls within minOffset of bp, it is placed exactly minOffset ahead,
            // keeping drag-driven z motion, and any backward x velocity is removed. Otherwise it
            // is advanced by the scroll speed.
            if (rb.position.x - bp.transform.position.x < minOffset)
            {
                if (isDraging)
                {
                    rb.MovePosition(new Vector3(bp.transform.position.x + minOffset, rb.position.y,
                        rb.position.z + targetV.z * 0.9f * Time.fixedDeltaTime));
                }
                else
                {
                    rb.MovePosition(new Vector3(bp.transform.position.x + minOffset, rb.position.y, rb.position.z));
                }

                if (rb.velocity.x < 0)
                {
                    rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
                }
            }
            else if (isFever)
            {
                if (isDraging)
                {
                    // In fever the kinematic body moves only by MovePosition: the scroll speed
                    // forward plus 90% of the drag's z.
                    rb.MovePosition(rb.position +
                                    new Vector3(j镜头速度, 0, targetV.z * 0.9f) * Time.fixedDeltaTime);
                }
                else
                {
                    rb.MovePosition(rb.position +
                        new Vector3(j镜头速度, 0, 0) * Time.fixedDeltaTime);
                }

            }
            else
            {
                rb.MovePosition(rb.position +
                                new Vector3(j镜头速度, 0, 0) * Time.fixedDeltaTime);
            }
            
            if (isFever)
            {
                // Fever keeps z within ±(roadWidth / 2 − 2), a tighter margin than the 1.5 used at
                // game start.
                var roadWidth = Game.SingletonMgrComp.m_gameCommonConfig.roadWidth;
                var roadLimit = roadWidth / 2 - 2f;
                if (rb.position.z > roadLimit)
                {
                    rb.MovePosition(new Vector3(rb.position.x, rb.position.y, roadLimit));
                }
                else if (rb.position.z < -roadLimit)
                {
                    rb.MovePosition(new Vector3(rb.position.x, rb.position.y, -roadLimit));
                }
            }
        }

        private void Update()
        {
            // The ball's lead over the camera is clamped to 6–30 and reduced by 7 before the root
            // is taken, so a lead of 16 gives Root(9, 2). The Mathf.Max below stops negative
            // results from adding anything.
            var refOffset = MathfHelper.Root(Mathf.Clamp(transform.position.x - cam.transform.position.x, 6f, 30f) - 7f,
                2f);
            if (!isFever)
            {
                if (Game.SingletonMgrComp && Game.SingletonMgrComp.m_playerDt != null)
                {
                    // Outside fever the modifier is 0.35 × the lead term plus a level term,
                    // (Root(showLevel, 4) − 1) / 8, floored at 0. Without player data, only the
                    // lead term applies.
                    J镜头Modifier = Mathf.Max(0f, refOffset) * 0.35f +
                                   Mathf.Max(0f, (MathfHelper.Root(Game.SingletonMgrComp.m_playerDt.showLevel, 4) - 1) / 8f);

                }
                else
                {
                    J镜头Modifier = Mathf.Max(0f, refOffset) * 0.35f;
                }
            }
            AllDelegate.TryColorChange?.Invoke();
            // Out of play the scroll stops. In play it rises by j镜头加速度 per second up to j镜头最大速度;
            // for example, acceleration 2 over 0.5 s adds 1. Fever jumps straight to the maximum.
            if (!Game.SingletonMgrComp.IsInGaming)
            {
                j镜头速度 = 0;
            }
            else
            {
                if (!isFever)
                {
                    j镜头速度 = Mathf.Clamp(j镜头速度 + Time.deltaTime * j镜头加速度, 0f, j镜头最大速度);
                }
                else
                {
                    j镜头速度 = j镜头最大速度;
                }
            }
        }

        #endregion
    }
}
