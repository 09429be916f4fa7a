/*
 * Manages the level's blocks as the player advances. On each FollowMove it drops blocks left
 * behind or fallen too low, activates linked blocks once they come within range, and releases
 * their rigidbodies at half that range. During fever it captures nearby blocks so they fly to the
 * player. At the end-of-level bite it scores collected blocks, launches pooled gold cubes from
 * them and spawns coin animations. Game-flow events hand the active list to preBlocks on settle
 * and destroy those blocks before the next game after a win.
 */
using System.Collections.Generic;
using DG.Tweening;
using ETModel.Common;
using Sirenix.OdinInspector;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;
using Random = UnityEngine.Random;

namespace ETModel.Encore
{
    public class BlockMainMgr : MonoMgr<BlockMainMgr>
    {
        /// <summary>
        /// Fetched in Awake. Its link list holds the level's blocks that are not yet activated.
        /// </summary>
        private LevelFragMgrComp fragMgr;

        [ShowInInspector]
        List<BlockMain> currentblockLinkList
        {
            get { return fragMgr.currentblockLinkList; }
        }
       
        [ShowInInspector]
        public List<BlockMain> currentAllActiveBlocks;
        /// <summary>
        /// Blocks from the last settled game, kept until BeforeGameStart destroys them after a win.
        /// </summary>
        private List<BlockMain> preBlocks;

        /// <summary>
        /// Blocks captured by fever this game. They are hidden on settle if they were never
        /// collected or composited.
        /// </summary>
        private List<BlockMain> fevers;
        private EncoreSub_Fever fever;
        Queue<BlockMain> removeCache;
        public bool shouldRemove = false;

        /// <summary>
        /// Multiplier in OnBite's coin count. It is 16 unless remote settings supply scoceMult.
        /// </summary>
        private int scoceMult =16;
        protected override void Awake()
        {
            base.Awake();
            if(!Game.GetMgr<LevelFragMgrComp>(out fragMgr))
            {
                Log.Error("初始化错误");        
            }
            fevers = new List<BlockMain>();
            currentAllActiveBlocks = new List<BlockMain>();
            removeCache = new Queue<BlockMain>();
            Game.delegateMgr.Sub<FollowMove>(this, OnFollowMove);
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.BeforeGameStart>(this, BeforeGameStart);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnStart);
            // The pool is built only when it is still null, from the EndPointPoolCube resource.
            if (pool == null)
            {
                var go = Resources.Load<GameObject>("EndPointPoolCube");
                if (!go)
                {
                    Log.Error("??");
                }
                pool = new CubePool(go.GetComponent<Misc_PoolCube>());
            }

            Game.delegateMgr.Sub<Vector3>(this, OnBite, "End_OnBite");
            RemoteSettings.Updated += OnRemoteSettings;
        }

        private void OnRemoteSettings()
        {
            this.scoceMult = RemoteSettings.GetInt("scoceMult", 16);
        }

        private void OnStart(AllDelegate.GameStartNew obj)
        {
            fevers.Clear();
        }

        void Start()
        {
            // OnFollowMove reads fever.isOnFever, so it relies on this lookup having found the
            // sub.
            EncoreMain.instance.TryGetSub<EncoreSub_Fever>(out fever);
        }

        private async UniTaskVoid ReturnToPoolLater(Misc_PoolCube cube)
        {
            var v = Game.SingletonMgrComp.m_gameCommonConfig.endCollectSpeed;
                
            // The cube stays out for 1/endCollectSpeed seconds before it goes back to the pool.
            await UniTask.Delay(System.TimeSpan.FromSeconds(1/v));
            pool.Return(cube);
        }

        internal static async UniTaskVoid LaunchCube(Misc_PoolCube cube, BlockMain bl)
        {
            // Yielding lets the rest of OnBite run first; the forces are then applied at
            // PreLateUpdate.
            await UniTask.Yield(PlayerLoopTiming.PreLateUpdate);
                
            var center = new Vector3(cube.rb.position.x, 0.7f, bl.rb.position.z);

            var v = Game.SingletonMgrComp.m_gameCommonConfig.endCollectSpeed;

            // An upward push plus an explosion scatters the cube. The explosion is centred at the
            // cube's x, height 0.7 and the block's z, with a radius of 12 block half-widths. Both
            // forces scale with the cube's mass.
            cube.rb.AddForce(250 * cube.rb.mass * Vector3.up);
            cube.rb.AddExplosionForce(140 * cube.rb.mass, center, bl.col.bounds.extents.x * 12);
                
            // The block is destroyed here, inside the inner loop, so only the first cube for each
            // block passes the item check in OnBite.
            Destroy(bl.gameObject);
        }

        CubePool pool;

        private void OnBite(Vector3 pos)
        {
            if (EnvSub_EndCollecor.blockList.Count <= 0)
            {
                return;
            }

            int n = 0;

            foreach (var item in EnvSub_EndCollecor.blockList)
            {
                // n totals the supply from each collected block's tier config and later sets the
                // coin count.
                n += Game.SingletonMgrComp.CompositeDT_GetCfg(item.tier).supply;
                UI_ScoreSlider.instance.AddValue(Game.SingletonMgrComp.CompositeDT_GetCfg(item.tier).supply);
                
                Game.SingletonMgrComp.LevelDt_RemoveScoreInEnding(item);
                // Cubes per block grow with tier: tier 1 gives 1, tiers 2 and 3 give 2, and tier 4
                // gives 3.
                var count = Mathf.FloorToInt(1 + 0.5f * item.tier);
                for (int i = 0; i < count; i++)
                {
                    
                if (item && item.isCollected && item.col)
                {
                    var cube = pool.Rent();
                    cube.OnBefore();
                    cube.SetMat(ColorSet.instance.gold2);

                    var extent = item.col.bounds.extents;
                    // Cubes appear 4.5 units ahead of the bite point, spread within the block's
                    // bounds on x and z and just above the ground.
                    cube.transform.position = new Vector3(
                        pos.x + 4.5f + Random.Range(-extent.x / 1.2f, +extent.x / 1.2f),
                        .8f + Random.Range(0.1f, extent.y / 1.8f),
                        item.rb.position.z + Random.Range(-extent.z / 1.2f, +extent.z / 1.2f));
                    LaunchCube(cube, item).Forget();
                    
                    ReturnToPoolLater(cube).Forget();
                }
                }


                Game.SingletonMgrComp.LevelDt_AddScore(item);
            }

            UI_ScoreSlider.instance.ShowValue(-1);

            if (Game.GetMgr<LevelFragMgrComp>(out var levelMgr))
            {
                // The divisor is at least 100. With n 50 and multiplier 16, this gives 2 coins
                // when scoreNeed is 400 and 8 coins when scoreNeed is 50.
                var coinCount =Mathf.CeilToInt((float)n * scoceMult / Mathf.Max(100, levelMgr.levelCfg.scoreNeed));
                for (int i = 0; i < coinCount; i++)
                {
                    UISub_Rock rock = Game.uiMgr.Get("UI_Money").GetSub<UISub_Rock>();
                    var pos2 = new Vector3(
                        pos.x + 4.5f + Random.Range(-0.8f, +0.8f),
                        .8f + Random.Range(0.5f, 1.2f),
                        Random.Range(-2f,2f));
                    rock?.NewWorldImageAnimation(pos2);
                  
                }

            }

            // Clearing the list after scoring keeps a later bite from counting the same blocks
            // again.
            EnvSub_EndCollecor.blockList.Clear();
            EncoreSub_CollectorFeedBack.instance.Play(10);
        }

       

        private void OnRevive(AllDelegate.GameStartRevive obj)
        {
            foreach (var bl in currentAllActiveBlocks)
            {
                try
                {
                    // Only blocks less than 8 units past the revive point are reset: their tier is
                    // capped at the level's compTier and their colour is recomputed.
                    if (bl && bl.rb && bl.rb.transform.position.x < obj.positon.x + 8)
                    {
                        bl.tier = Mathf.Min(bl.tier, Game.SingletonMgrComp.currentLevelDt.compTier);
                        bl.GetComponent<BlockSub_ChangeColor>().ChangeColor();
                    }
                }
                catch (System.Exception e)
                {
                    // The catch keeps one failing block, such as one without BlockSub_ChangeColor,
                    // from stopping the loop over the rest.
                    Log.Error(e.Message);
                }
            }

            //复活.... 
            AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier(){compTier = Game.SingletonMgrComp.currentLevelDt.compTier});
        }

        private void OnFollowMove(FollowMove obj)
        {
            this.Core(obj.minTran, obj.maxTran);

            // During fever, each active block within 4 units of the player's rigidbody is switched
            // to fever once and remembered in fevers.
            if (currentAllActiveBlocks != null && fever.isOnFever)
            {
                foreach (var bl in currentAllActiveBlocks)
                {
                    if (bl && !bl.isFevered)
                    {
                        if (((bl.transform.position - EncoreMain.instance.rb.position).magnitude < 4))
                        {
                            bl.Fever();                    
                            fevers.Add(bl);
                        }
                    }
                }
            }
        }

        public void Core(Vector3 minTran, Vector3 maxTran)
        {
            // Removal runs before activation, so blocks enabled in this call are first checked for
            // removal on the next FollowMove. EnableRb then covers the newly activated blocks too.
            if (shouldRemove)
            {
                RemoveBlock((minTran), currentAllActiveBlocks, true);
            }

            EnableBlock(maxTran.x, currentblockLinkList, currentAllActiveBlocks, true);
            EnableRb(maxTran, currentAllActiveBlocks);
        }

        private void BeforeGameStart(AllDelegate.BeforeGameStart obj)
        {
            // preBlocks are destroyed only after a win. Otherwise they stay until the next settle
            // replaces the list.
            if (obj.lastIsWin && preBlocks != null)
            {
                foreach (var b in preBlocks)
                {
                    if (b)
                        Destroy(b.gameObject);
                }
                preBlocks.Clear();
            }
        }

        private void OnGameEnd(AllDelegate.GameEnd obj)
        {
            if (obj.isToSettle)
            {
                // The active list is handed over whole and a fresh one is started, so later
                // removal passes no longer touch the finished level's blocks.
                preBlocks = currentAllActiveBlocks;
                currentAllActiveBlocks = new List<BlockMain>();
                foreach (var f in fevers)
                {
                    if (f && !f.isCollected && !f.isComposited)
                    {
                        f.gameObject.SetActive(false);
                    }
                }
                fevers.Clear();
            }
        }

        public void RemoveBlock(BlockMain block, bool destroy)
        {
            if (currentAllActiveBlocks.Remove(block))
            {
                // Destroying the BlockMain component also destroys its GameObject, through
                // BlockMain.OnDestroy.
                if (destroy)
                    Destroy(block);
            }
        }

        void EnableRb(Vector3 followMovePos, List<BlockMain> activeBlocks)
        {
            foreach (var bl in activeBlocks)
            {
                // Rigidbodies are released at half the enable range. With blockEnableDistance 30,
                // a block activates 30 units ahead and turns non-kinematic at 15. Animator-driven
                // and fevered blocks stay kinematic.
                if (bl && bl.rb &&
                    bl.transform.position.x - followMovePos.x <
                    Game.SingletonMgrComp.m_gameCommonConfig.blockEnableDistance/2 && !bl.isRbByAnim && !bl.isFevered)
                {
                    bl.rb.isKinematic = false;
                }
            }
        }

        private void RemoveBlock(Vector3 followMovePos, List<BlockMain> activeBlocks, bool destory)
        {
            var cfg = Game.SingletonMgrComp.m_gameCommonConfig;
            foreach (var bl in activeBlocks)
            {
                if (bl)
                {
                    // dis is negative for blocks behind minTran, so blockRemoveDistance sets how
                    // far behind a block may fall. Blocks below blockRemoveYCoord are removed as
                    // well.
                    float dis = bl.transform.position.x - followMovePos.x;
             
                    if (destory &&
                        (dis <
                         cfg.blockRemoveDistance                   ||
                         bl.transform.position.y < cfg.blockRemoveYCoord
                         )
                    )
                    {
                        removeCache.Enqueue(bl);
                    }
                }
                else
                {
                    // Destroyed blocks are queued too, and leave the list below.
                    removeCache.Enqueue(bl);
                }
            }

            // Removal is deferred through removeCache because the list cannot change during its
            // foreach. When destory is false, only destroyed entries are dropped.
            while (removeCache.Count > 0)
            {
                BlockMain bl = removeCache.Dequeue();
                if (bl)
                {
                    if (destory)
                        Destroy(bl.gameObject);
                }

                activeBlocks.Remove(bl);
            }
        }

        Queue<BlockMain> toUnlink;

        private void EnableBlock(float xCoord, List<BlockMain> blockLinkList, List<BlockMain> activeBlocks,
            bool removeFromList)
        {
            toUnlink = toUnlink ?? new Queue<BlockMain>();

            var cfg = Game.SingletonMgrComp.m_gameCommonConfig;
            foreach (var bl in blockLinkList)
            {
                // A destroyed block is checked first, as its transform cannot be read; it leaves the
                // link list below.
                if (!bl || (bl.transform.position.x - xCoord) < cfg.blockEnableDistance)
                {
                    if (bl)
                    {
                        bl.gameObject.SetActive(true);
                        activeBlocks.Add(bl);
                        if (removeFromList)
                            toUnlink.Enqueue(bl);
                    }
                    else
                    {
                        toUnlink.Enqueue(bl);
                    }
                }
            }

            // Unlinking after the loop avoids changing the list inside its foreach. When
            // removeFromList is false, live blocks stay linked and are added to activeBlocks again
            // on each later call.
            while (toUnlink.Count > 0)
                blockLinkList.Remove(toUnlink.Dequeue());
        }
    }
}
