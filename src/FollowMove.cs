/*
 * Moves a follower transform along x at encoreMove's j镜头速度 every physics step while in game,
 * copying y and z from the player's rigidbody. Game events set its x relative to the player: 4
 * units behind at start, settle and fever end, 3 behind on fever, the revive x on revive, and
 * beside the level start on the main menu. Update publishes this component through delegateMgr
 * every 0.15 s, and setting counter makes that happen sooner.
 */
namespace ETModel
{
    using UniRx.Async;
    using DG.Tweening;
    using ETModel.Encore;
    using UnityEngine;
    using Rx = UnityEngine.Rigidbody;
    public class FollowMove : NeeMono
    {
        public float offset;


        public EncoreSub_Move encoreMove;

        public float j镜头速度 => encoreMove.j镜头速度;
        public EncoreMain encoreMain;
        /// <summary>
        /// maxTran and minTran are the per-axis maximum and minimum of this transform's and the
        /// player's positions, drawn as gizmos in play mode.
        /// </summary>
        public Vector3 maxTran => Vector3.Max(transform.position, EncoreMain.instance.rb.position);
        public Vector3 minTran => Vector3.Min(transform.position, EncoreMain.instance.rb.position);
        Tween _t;
        private void OnDrawGizmos()
        {
            if (Application.isPlaying)
            {
                Gizmos.color = Color.green;

                Gizmos.DrawCube(maxTran, Vector3.one / 2);

                Gizmos.color = Color.red;
                Gizmos.DrawCube(minTran, Vector3.one / 2); 
            }
        }

        void Start()
        {
            encoreMain = encoreMove.Main as EncoreMain;
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStartWin);
            Game.delegateMgr.Sub<AllDelegate.BeforeGameStart>(this, OnGameStartLose);
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnMainMenu);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnEncoreRevive);
            Game.delegateMgr.Sub<EncoreSub_Fever>(this, OnFever, "Fever");
            Game.delegateMgr.SubAcion(this, OnFeverEnd, "FeverEnd");
        }

        private void OnFeverEnd()
        {
            if (Game.GameProcessMgrComp.IsInGaming)
            {
                float targetX = this.encoreMain.rb.transform.position.x - 4;
                // Killing the running tween first keeps two tweens from driving x at once; a
                // zero-length DOMoveX jumps straight to the target.
                _t?.Kill();
                _t = this.transform.DOMoveX(targetX, 0f);
            }
        }

        private void OnFever(EncoreSub_Fever obj)
        {
            float targetX = this.encoreMain.rb.transform.position.x - 3;
            this.counter = 0;
            // Fever resets counter and publishes at once, so the 0.15 s cycle restarts from this
            // moment.
            Game.delegateMgr.Fire(this);
            _t?.Kill();
            _t = this.transform.DOMoveX(targetX, 0f);
        }

        private void OnEncoreRevive(AllDelegate.GameStartRevive obj)
        {
            // Only x comes from the revive position. y and z are set to 0, and FixedUpdate then
            // copies them from the player.
            this.transform.position = new Vector3(obj.positon.x, 0, 0);
        }

        private void OnMainMenu(AllDelegate.GameMainMenu obj)
        {
            if (Game.GetMgr(out LevelFragMgrComp levelFragMgr))
            {
                this.transform.position = levelFragMgr.LevelOnePosPlus + new Vector3(-4, 0, 0);
            }
        }

        private void OnGameEnd(AllDelegate.GameEnd obj)
        {
            if (obj.isToSettle)
            {
                float targetX = this.encoreMain.rb.transform.position.x - 4;
                _t?.Kill();
                _t = this.transform.DOMoveX(targetX, 0.5f);
            }
        }

        private async void OnGameStartWin(AllDelegate.GameStartNew obj)
        {
            if (!obj.lastIsWin)
            {
                Game.GetMgr(out LevelFragMgrComp levelFragMgr);
            }
            // 0.9 is above 0.15, so the next Update publishes at once. Waiting one frame means the
            // player position is read a frame later.
            counter = 0.9f;
            await UniTask.DelayFrame(1);
            float targetX = this.encoreMain.rb.transform.position.x - 4;
            _t?.Kill();
            _t = this.transform.DOMoveX(targetX, 0.5f);
        }
        private async void OnGameStartLose(AllDelegate.BeforeGameStart obj)
        {
            await UniTask.DelayFrame(0);
            if (!obj.lastIsWin && Game.GetMgr(out LevelFragMgrComp levelFragMgr))
            {

                this.counter = 0.9f;
                // After a loss, y and z come from LevelOnePosPlus and x is set straight to 4
                // behind the player, with no tween: a player at x 10 puts this at x 6.
                transform.position = levelFragMgr.LevelOnePosPlus;
                var targetX = encoreMain.rb.transform.position.x - 4;
                transform.position = new Vector3(targetX, transform.position.y, transform.position.z);
            }
        }

        private float counter = 1;
        void Update()
        {
            if (Game.SingletonMgrComp == null || !Game.SingletonMgrComp.IsInGaming)
            {
                counter += Time.deltaTime;
                if (counter >= 0.15f)
                {
                    counter = 0;
                    Game.delegateMgr.Fire(this);
                }
            }
            else
            {
                counter += Time.deltaTime;
                if (counter >= 0.15f)
                {
                    counter = 0;
                    Game.delegateMgr.Fire(this);
                }
            }
        }
        void FixedUpdate()
        {
            // The follower also moves when there is no SingletonMgrComp at all. At a speed of 5,
            // one 0.02 s step adds 0.1 to x.
            if (Game.SingletonMgrComp == null || Game.SingletonMgrComp.IsInGaming)
            {
                var position = this.transform.position;
                position.x += j镜头速度 * Time.fixedDeltaTime;
                position.y = encoreMain.rb.position.y;
                position.z = encoreMain.rb.position.z;
                this.transform.position = position;
            }
        }
    }
}
