/*
 * Records the player rigidbody's position about every half second during a run, in a list capped
 * near maxCount. When a new game starts after a loss, the finished run's samples go to
 * EnocreRecordDataMgrComp under the current show level. The list then restarts from the level
 * start point. A revive keeps the same list, and GetRevivePos reads back from its newest end.
 */
namespace ETModel.Encore
{
    using Sirenix.OdinInspector;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using Rx = UnityEngine.Rigidbody;
    public class EncroreSub_RecordPosition: EncoreSub
    {
        [HeaderAttribute("设置")]
        [SerializeField]
        private int maxCount = 1000;

        [ShowInInspector]
        private LinkedList<UnityEngine.Vector3> posQ;
        void Start()
        {
            posQ = new LinkedList<Vector3>();
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnMainMenu);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStart);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnEncoreRevive);
        }

        private void OnEncoreRevive(AllDelegate.GameStartRevive obj)
        {
            shouldRecord = true;
        }

        private void OnMainMenu(AllDelegate.GameMainMenu obj)
        {
            shouldRecord = false;
        }

        private void OnGameStart(AllDelegate.GameStartNew obj)
        {
            if (!obj.lastIsWin)
            {
                var samples = posQ.ToArray();
                // A run with three or fewer samples is not saved.
                if (samples.Length > 3)
                {
                    if(Game.GetMgr<EnocreRecordDataMgrComp>(out EnocreRecordDataMgrComp recordMgr))
                    {
                        recordMgr.AddRecord(Game.SingletonMgrComp.m_playerDt.showLevel, samples);
                    }
                }
            }
            posQ.Clear();
            shouldRecord = true;
            if (posQ.Count > maxCount)
            {
                posQ.RemoveFirst();
            }
            // After a loss, the first sample is the level's first position; otherwise it is the
            // rigidbody's current position.
            if (!obj.lastIsWin && Game.GetMgr(out LevelFragMgrComp levelMgr))
            {
                posQ.AddLast(levelMgr.LevelOnePos);

            }
            else
            {
                posQ.AddLast(rb.position);
            }
            lastFrame = 0;
            frame = 0;
        }

        private void OnGameEnd(AllDelegate.GameEnd obj)
        {
            shouldRecord = false;
        }

        private float lastFrame;
        private float frame;
        private bool shouldRecord;
        void Update()
        {
            if (shouldRecord)
            {
                frame += Time.deltaTime;
                if (frame - lastFrame > .5f)
                {
                    // Snaps lastFrame to the half-second grid so sampling does not drift: frame
                    // 0.52 gives 0.5, and the next sample waits until frame passes 1.0.
                    lastFrame = Mathf.FloorToInt(frame * 2) / 2f;
                    // Removing before adding lets the list hold at most maxCount + 1 points.
                    if (posQ.Count > maxCount)
                    {
                        posQ.RemoveFirst();
                    }
                    posQ.AddLast(rb.position);

                }

            }
        }
        
        void FixedUpdate()
        {
        }
        public Vector3 GetRevivePos(int index)
        {
            // Steps index samples back from the newest and stops at the oldest, so with three
            // samples an index of 5 returns the oldest. At least one sample is needed; OnGameStart
            // always adds one.
            LinkedListNode<Vector3> target = posQ.Last;
            for (int i = 0; i < index; i++)
            {
                if (target.Previous != null)
                {
                    target = target.Previous;
                }
                else
                {
                    break;
                }
            }

            return target.Value;
        }
    }
}
