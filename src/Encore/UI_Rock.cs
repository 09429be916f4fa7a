/*
 * Drives a pooled rock through a timed sequence of physics followed by a tween. OnBefore reads the
 * fall speed from the common config and resets the size; speed is set only there, and at 0 the
 * custom downward force is zero. DoAnimation lets physics take the body, and Launch kicks it
 * upward and outward on the next frame. While isGravity is set, FixedUpdate applies a downward
 * acceleration of 19 × speed plus spin. The body is then stopped, made kinematic and tweened to
 * the target, and finally it credits one coin and returns to the pool. Update keeps rescaling from
 * timer every frame.
 */
using UniRx.Async;
using DG.Tweening;
using ETModel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UI_Rock : NeeMono
    {
        Tween _t;

        float rnd;
        float rnd2;
        Vector3 baseScale;
        Vector3 torque;

        public Rigidbody rb;
        public MeshRenderer render;

        float speed;
        bool isGravity = false;

        public async UniTaskVoid DoAnimation(Vector3 worldpos, Vector3 targetworld, UISub_Rock.RockPool pool)
        {
            rb.isKinematic = false;
            isGravity = true;

            transform.position = worldpos;
            Launch(this);


            // Free flight lasts 700–739 ms; then the velocity is zeroed, and the body hangs for
            // 150–239 ms before the tween.
            await UniTask.Delay(Random.Range(700, 740));

            isGravity = false;
            rb.velocity = Vector3.zero;
            await UniTask.Delay(Random.Range(150, 240));

            rb.isKinematic = true;

            _t?.Kill();
            // The int overload picks ease value 33 or 34.
            _t = transform.DOMove(targetworld, 0.65f).SetEase((Ease)Random.Range(33, 35));
            await UniTask.Delay(850);

            Game.GetMgr<PlayerMoneyMgrComp>().AddAmount(Money.EType.Coin, 1);
            pool?.Return(this);
        }

        private void Awake()
        {
            rb.useGravity = false;
            baseScale = transform.localScale;
            rnd = Random.Range(0.6f, 0.8f);
            rnd2 = Random.Range(0.3f, 0.45f);
            // With the int overload, each component is -1 or 0, since the upper bound is excluded;
            // FixedUpdate multiplies the result by 30.
            torque = new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1));
        }

        public void SetMat(Material sharedMat)
        {
            render.sharedMaterial = sharedMat;
        }

        public void OnBefore()
        {
            speed = Game.SingletonMgrComp.m_gameCommonConfig.endCollectSpeed;
            timer = 1;
            rb.velocity = Vector3.one;
            this.transform.localScale = rnd * baseScale;
        }

        float timer = 1;

        private void Update()
        {
            timer += rnd2 * Time.deltaTime;
            var scale = rnd * (0.2f + MathfHelper.Root(timer, 2f));
            this.transform.localScale = baseScale * scale;
        }

        private void FixedUpdate()
        {
            if (isGravity)
            {
                rb.AddForce(new Vector3(0, -19 * speed, 0), ForceMode.Acceleration);
                rb.AddTorque(torque * 30, ForceMode.Acceleration);
            }
        }

        /// <summary>
        /// 炸出来的rb的动画
        /// </summary>
        async void Launch(UI_Rock cube)
        {
            await UniTask.Yield(PlayerLoopTiming.Update);
            var position = new Vector3(cube.rb.position.x, cube.rb.position.y - 0.3f, this.transform.position.z); // 中心位置放在cube的下方30厘米

            var accelerationValue = Game.SingletonMgrComp.m_gameCommonConfig.endCollectSpeed;
            cube.rb.AddForce(250 * cube.rb.mass * Vector3.up);
            // 添加爆炸力，影响周围的方块
            cube.rb.AddExplosionForce(140 * cube.rb.mass, position, 2.0f); // 爆炸力半径设为2米
        }
    }
}
