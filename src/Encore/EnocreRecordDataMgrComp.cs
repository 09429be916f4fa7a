/*
 * Keeps the recorded runs and, at each new game, shows one pooled ghost per record, replaying it
 * through EncoreSub_RecordMove. Pool objects are instantiated from the "EncoreRecordPrefab"
 * resource, and renting or returning one toggles its parent object and parks it far away. Going to
 * the main menu sends the ghosts back to the pool. AddRecord stores new runs handed over by
 * EncroreSub_RecordPosition.
 */
namespace ETModel.Encore
{
    using UniRx.Async;
    using ETModel.Common;
    using ETModel.Rensato;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    public class EnocreRecordDataMgrComp : MonoMgr<EnocreRecordDataMgrComp>
    {
        public List<EncoreRecordData> dtArr;
        public List<EncoreSub_RecordMove> recordEncoreArr;
        public int curLevel => Game.SingletonMgrComp.m_playerDt.currentLevel;
        private UniAsyncObjectPool<EncoreSub_RecordMove> ghostPool;
        /// <summary>
        /// The subscriptions and the pool are set up in the constructor rather than in a Unity
        /// callback.
        /// </summary>
        public EnocreRecordDataMgrComp()
        {
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnMainMenu);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStart);
            ghostPool = new UniAsyncObjectPool<EncoreSub_RecordMove>(CreateGhost, false, Rent, Return);
            recordEncoreArr = new List<EncoreSub_RecordMove>();
            dtArr = dtArr ?? new List<EncoreRecordData>();
        }

        private void Return(EncoreSub_RecordMove obj)
        {
            // The ghost is moved to -999 on each axis, and its parent GameObject is toggled rather
            // than the ghost's own.
            obj.transform.position = Vector3.one * -999f;
            obj.transform.parent.gameObject.SetActive(false);
        }

        private void Rent(EncoreSub_RecordMove obj)
        {
            obj.transform.position = Vector3.one * -999f;
            obj.transform.parent.gameObject.SetActive(true);
        }

        private async UniRx.Async.UniTask<EncoreSub_RecordMove> CreateGhost()
        {
            var request = UnityEngine.Resources.LoadAsync<UnityEngine.GameObject>("EncoreRecordPrefab");
            var prefab = await request.ToTask<UnityEngine.GameObject>();
            var ghost = Instantiate(prefab);
            return ghost.GetComponentInChildren<EncoreSub_RecordMove>();
        }

        private void OnGameEnd(AllDelegate.GameEnd obj)
        {

        }

        private void OnMainMenu(AllDelegate.GameMainMenu obj)
        {
            // When LevelTestHelper.instance.isObs is set, the list is emptied without returning
            // any ghost to the pool.
            if (LevelTestHelper.instance.isObs)
            {
                recordEncoreArr.Clear();
                return;
            }
            foreach (EncoreSub_RecordMove ghost in recordEncoreArr)
            {
                if (ghost.pool != null)
                {
                    ghost.ReturnSelf();
                    ghostPool.Return(ghost);
                }
            }
            recordEncoreArr.Clear();
        }

        private async UniRx.Async.UniTask OnGameStart(AllDelegate.GameStartNew obj)
        {
            // Yielding a frame lets other handlers of this GameStartNew event run first. A record
            // they add in this frame then also gets a ghost.
            await UniRx.Async.UniTask.Yield();
            foreach (EncoreSub_RecordMove ghost in recordEncoreArr)
            {
                ghost?.ReturnSelf();
                ghostPool.Return(ghost);
            }
            recordEncoreArr.Clear();
            // Ghosts are rented one after another; an early rent may wait for the prefab to load.
            for (int i = 0; i < dtArr.Count; i++)
            {
                var dt = dtArr[i];
                var ghost = await ghostPool.RentAsync();
                ghost.OnRent(dt, this.ghostPool);
                recordEncoreArr.Add(ghost);
            }

        }

        public void AddRecord(int levelIndex, Vector3[] recordArr)
        {
            EncoreRecordData dt = new EncoreRecordData()
            {
                level = levelIndex,
                x = recordArr.Select(x => x.x).ToArray(),
                y = recordArr.Select(x => x.y).ToArray(),
                z = recordArr.Select(x => x.z).ToArray(),
            };
            // The oldest record is dropped only when more than five are held, so the list tops out
            // at six: with six records, one is removed and the new one makes six again.
            if (dtArr.Count > 5)
            {
                dtArr.RemoveAt(0);
            }
            dtArr.Add(dt);
        }
    }
}
