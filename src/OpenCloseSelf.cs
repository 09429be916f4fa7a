/*
 * Shows, hides or destroys this object each time a FollowMove event arrives, by comparing its x
 * position with the event's maxTran and minTran x values.
 */
using ETModel.Encore;
using UnityEngine;

namespace ETModel
{
    public class OpenCloseSelf : NeeMono
    {
        /// <summary>
        /// 是否关闭
        /// </summary>
        [SerializeField]
        private bool isRemove;

        /// <summary>
        /// 自定义距离UI 死亡距离
        /// </summary>
        [SerializeField]
        public float distance;

        private void Start()
        {
            Game.delegateMgr.Sub<FollowMove>(this,OnOpenClose);
        }

        /// <summary>
        /// Example: x 50, maxTran.x 30 and a limit of 15 give disToMax 20 &gt; 15, so the object is
        /// hidden. Otherwise the behind check runs, and if that passes too the object is shown.
        /// </summary>
        private void OnOpenClose(FollowMove obj)
        {
            float disToMax = transform.position.x - obj.maxTran.x;
            float disToMin = transform.position.x - obj.minTran.x;

            // A distance of 0 or below falls back to the shared config's uiEnableDistance.
            var disCompare = distance > 0 ? distance : Game.SingletonMgrComp.m_gameCommonConfig.uiEnableDistance;

            if (disToMax > disCompare)
            {
                gameObject.SetActive(false);
                return;
            }

            // The behind check always uses the config's uiRemoveDistance; the distance field does
            // not affect it.
            if (disToMin < Game.SingletonMgrComp.m_gameCommonConfig.uiRemoveDistance)//动画节点
            {
                if (isRemove)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);

                return;
            }


            gameObject.SetActive(true);
        }
    }
}
