/*
 * Turns on encoreMain.wudi for two seconds at every new game and revive, and Update clears it once
 * the countdown reaches zero.
 */
namespace ETModel.Encore
{
    using UnityEngine;
    public class EncoreSub_Wudi: EncoreSub
    {
        public float timer = 0;
        void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
        }

        private void OnRevive(AllDelegate.GameStartRevive obj)
        {
            SetWudi(2f);
        }

        private void OnNew(AllDelegate.GameStartNew obj)
        {
            SetWudi(2f);
        }

        void Update()
        {
            // The countdown only runs during play, so the time left is held while not in game.
            if (Game.SingletonMgrComp.IsInGaming)
            {
                timer = Mathf.Max(0, timer - Time.deltaTime);
                if (timer <= 0)
                {
                    encoreMain.wudi = false;
                }
            }
        }
        public void SetWudi(float time)
        {
            timer = time;
            encoreMain.wudi = true;
        }
    }
}
