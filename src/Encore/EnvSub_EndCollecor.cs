using System.Collections.Generic;
using UnityEngine;

namespace ETModel.Encore
{
    /// <summary>
    /// The finish collector on EndPointPrefab. The ball entering it during a run wins that run, once
    /// per finish; blocks thrown at the finish (tag 结束仍掉) are collected once each and eaten in
    /// bites: every biteInterval at most one "End_OnBite" event with this position, which
    /// BlockMainMgr scores and clears.
    /// </summary>
    public class EnvSub_EndCollecor : NeeMono
    {
        public static List<BlockMain> blockList = new List<BlockMain>();

        [SerializeField] private float biteInterval = .5f;
        private float timer;
        private bool won;

        private void Update()
        {
            timer += Time.deltaTime;
            if (blockList.Count > 0 && timer >= biteInterval)
            {
                timer = 0;
                Game.delegateMgr.Fire(transform.position, "End_OnBite");
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            var main = EncoreMain.instance;
            if (main && (other == main.sphereCol || other == main.sphereTrigger))
            {
                if (!won && Game.SingletonMgrComp.IsInGaming)
                {
                    won = true;
                    Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameWin);
                }
                return;
            }
            if (!other.gameObject.CompareTag("结束仍掉"))
                return;
            var block = other.GetComponent<BlockMain>();
            if (block && !block.isCollected)
            {
                block.isCollected = true;
                blockList.Add(block);
            }
        }
    }
}
