/*
 * Builds the playable level as a row of prefab fragments along the x axis and rebuilds it after
 * each round. On game entry it gathers fragment prefab locations from six addressable labels,
 * indexes them, then lays out a start piece, up to six body fragments, an end piece and percent
 * markers, each snapped left edge to right edge through LastLeftPosPointer. A game-end popup sets
 * a win or lose flag, and the next BeforeGameStart event consumes that flag to retire the old
 * fragments and build the next level. BlockMainMgr.shouldRemove is switched off while a level is
 * rebuilt and back on afterward, followed by a Core call at the player's rigidbody position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using ETModel;
using ETModel.Common;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceLocations;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace ETModel.Encore
{
    /// <summary>
    /// Holds the layout cursor, the level's start and end points, and the lists of live fragments
    /// and blocks that the generate methods fill and clear.
    /// </summary>
    [Serializable]
    public class LevelFragMgrComp:MonoMgr<LevelFragMgrComp>
    {
        /// <summary>
        /// Level indices to skip, filled from remote settings and applied by GetRealLevelIndex
        /// before each level is built.
        /// </summary>
        private List<int> ignoredLevels;

        /// <summary>
        /// The collections are created before the event subscriptions below, because those handlers
        /// read and fill them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            ignoredLevels=new List<int>();
            levelFrags = new List<string>();
            levelFragsToRnd=new List<string>();
            levelFragsByTypeLevel = new Dictionary<(LevelFragType,string), string>();
            currentlevelFragMainList = new List<(float XPos, LevelFragMain lfm)>();
            currentblockLinkList = new List<BlockMain>();
            toRemove = new Queue<GameObject>();
            percentList=new List<GameObject>();

            // Both root objects must exist in the scene; if either is missing, Find returns null
            // and reading transform throws.
            envParent = GameObject.Find("/EnvParent").transform;
            fragParent = GameObject.Find("/FragParent").transform;


            Game.delegateMgr.Sub<LoaderMgr>(this, async (mgr) =>
            {
            });
            // The array is sized by the config count and indexed by Id, so config ids must run
            // from 0 to count minus 1; any other id throws here.
            Game.delegateMgr.Sub<ConfigMgr>(this, mgr =>
            {
              var cfgs =  mgr.GetAll<LevelConfig>();
              levelConfigList =new LevelConfig[cfgs.Count()];
              foreach (var item in cfgs)
              {
                  levelConfigList[item.Id]=item;
              }
            });

            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnGameEndUIPop);
            Game.delegateMgr.Sub<AllDelegate.GameEntry>(this, OnGameEntry);
            Game.delegateMgr.Sub<AllDelegate.BeforeGameStart>(this,BeforeGameStart);

            // Debug drawing only: it marks LevelOnePos, LevelTwoPos and the cursor in the scene
            // view.
            GizmoHelper.instance.onDrawGizmos += DrawGizmo;
            
            
            RemoteSettings.Updated+=OnRemoteSettings;
        }

        /// <summary>
        /// Share of the summed fragment scores that becomes the level's target score; remote
        /// settings may replace it.
        /// </summary>
        float scoreRatio=0.2f;
        /// <summary>
        /// Ignored indices only accumulate and are never removed. Entries that are not integers,
        /// are negative or are already present are skipped, so "3,x,-1,3" adds only 3.
        /// </summary>
        void OnRemoteSettings()
        {
            scoreRatio = RemoteSettings.GetFloat("scoreRatio",0.2f);

            var lvlsStr = RemoteSettings.GetString("IgnoreLevels", "");
            if (!string.IsNullOrEmpty(lvlsStr))
            {
                var lvlArr = lvlsStr.Split(',');
                foreach (var lvlIndexStr in lvlArr)
                {
                    if (int.TryParse(lvlIndexStr, out int i) && i >= 0 && !ignoredLevels.Contains(i))
                    {
                        Log.Test($"忽略 第 {i} 关");
                        ignoredLevels.Add(i);
                    }
                }
            }
        }


        /// <summary>
        /// Shifts the index past every ignored index at or below it. With ignored {2, 7}, index 4
        /// counts one entry and becomes 5, and index 7 counts both and becomes 9.
        /// </summary>
        void GetRealLevelIndex(ref int levelIndex)
        {
            int count = 0;
            foreach (var ignored in ignoredLevels)
            {
                if (levelIndex >= ignored)
                {
                    count++;
                }
            }
            if(count!=0) Log.Debug($"忽略了 {count} 关");
            levelIndex += count;
        }

        /// <summary>
        /// Red marks the level start, green marks the level end, and the yellow cube marks where
        /// the next fragment will be attached.
        /// </summary>
        void DrawGizmo()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(LevelOnePos, 1);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(LevelTwoPos, 1);
            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(LastLeftPosPointer,Vector3.one/1.5f);
        }

        /// <summary>
        /// Builds the next level after a win. It starts at the previous LevelTwoPos, so the new
        /// level continues to the right of the finished one. Old fragments are only queued here and
        /// are destroyed after the new level exists, while the old end piece is destroyed at once.
        /// </summary>
        async UniTask WinGenerate(AllDelegate.BeforeGameStart dt)
        {
            Game.GetMgr<BlockMainMgr>().shouldRemove = false;

            if (lastEndFrag != null)
            {
                Object.Destroy(lastEndFrag.gameObject);
            }
            foreach (var item in currentlevelFragMainList)
            {
                if (item.lfm)
                    toRemove.Enqueue(item.lfm.gameObject);
            }
            foreach (var item in currentblockLinkList)
            {
                if (item && item.col)
                {
                    // Destroy takes effect later in the frame, so the collider is turned off first
                    // to keep the block from colliding in the meantime.
                    item.col.enabled = false;
                    toRemove.Enqueue(item.gameObject);
                }
            }
            currentblockLinkList.Clear();
            currentlevelFragMainList.Clear();

            // The near ground is moved now and placed again by SetFarGroundTran once the new
            // level's bounds are known.
            nearGroundTran.position = LevelTwoPos + new Vector3(-farGroundXSize, -1f, 0);
            LastLeftPosPointer = LevelTwoPos;
            LevelOnePos = LevelTwoPos;
            levelCfg = await InstantiateLevel(dt.isCurrentLevelRnd,dt.currentLevel, currentlevelFragMainList, currentblockLinkList);
            // LevelTwoPos must be the end of the body fragments before GenerateEndFrag runs,
            // because the end piece is placed there and the percent markers span up to it.
            LevelTwoPos = LastLeftPosPointer;
            await GenerateEndFrag(true);
            await GenerateBaifenbi();

            while (toRemove.Count > 0)
                Object.Destroy(toRemove.Dequeue());

            // GenerateEndFrag has moved the cursor to the end piece's right edge, so the level end
            // now includes the end piece.
            LevelTwoPos = LastLeftPosPointer;
            SetFarGroundTran();
            // Block removal is re-enabled one frame after the layout is done, and Core runs one
            // frame after that, with the player position passed for both arguments.
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            Game.GetMgr<BlockMainMgr>().shouldRemove = true;
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            if (Game.GetMgr<BlockMainMgr>(out var mgr))
            {
                mgr.Core(EncoreMain.instance.rb.position, EncoreMain.instance.rb.position);
            }

            AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier()
            {
                compTier = 1
            });
        }

        //多少个百分比
        async UniTask GenerateBaifenbi()
        {
            // The number of markers depends on the x distance from curLevelStartPos to
            // curLevelEndPos. Below 60 no marker is placed, below 120 one marker goes at 50%, and
            // otherwise two go at 33% and 66%. For example, a start at x 10 and an end at x 100
            // give a length of 90 and one marker at x 55.
            float levelLength =curLevelEndPos.x - curLevelStartPos.x;
            if (levelLength < 60)
                return;
            if (levelLength < 120)
            {
                var pos = Vector3.Lerp(curLevelStartPos, curLevelEndPos, 0.5f);
                var go = Object.Instantiate(await Resources.LoadAsync<GameObject>("Baifenbi").ToTask(), pos,
                    Quaternion.identity);
                go.GetComponent<UI_Percent>()?.ShowPercent(50);
                // Markers are tracked so that OnGameEndUIPop can destroy them.
                percentList.Add(go);
            }
            else
            {
                var pos = Vector3.Lerp(curLevelStartPos, curLevelEndPos, 0.33f);
                var prefab = await Resources.LoadAsync<GameObject>("Baifenbi").ToTask();
                var go = Object.Instantiate(prefab, pos,
                    Quaternion.identity);
                go.GetComponent<UI_Percent>()?.ShowPercent(33);

                var pos2 = Vector3.Lerp(curLevelStartPos, curLevelEndPos, 0.66f);
                var go2 = Object.Instantiate(await Resources.LoadAsync<GameObject>("Baifenbi").ToTask(), pos2,
                    Quaternion.identity);
                go2.GetComponent<UI_Percent>()?.ShowPercent(66);

                percentList.Add(go);
                percentList.Add(go2);
            }
        }

        public Vector3 LevelOnePosPlus => LevelOnePos + new Vector3(0, 0.35f, 0);
        /// <summary>
        /// Progress is measured from 10 units right of the level start.
        /// </summary>
        public Vector3 curLevelStartPos => LevelOnePos + new Vector3(10, 0, 0);
        public Vector3 curLevelEndPos => LevelTwoPos - new Vector3(0, 0, 0);
        
        /// <summary>
        /// Rebuilds a level after a loss. Level_LoseGenerate is fired with isStart true before the
        /// work and false after it. Unlike the win path, the old fragments are destroyed before the
        /// new ones are built, with a frame of waiting so their destruction completes first.
        /// </summary>
        async UniTask LoseGenerate(AllDelegate.BeforeGameStart dt)
        {
            Game.GetMgr<BlockMainMgr>().shouldRemove = false;

            AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier()
            {
                compTier = 1
            });
            
            
            Game.delegateMgr.Fire<AllDelegate.Level_LoseGenerate>(new AllDelegate.Level_LoseGenerate() { isStart = true });
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            foreach (var item in currentlevelFragMainList)
            {
                if (item.lfm)
                    toRemove.Enqueue(item.lfm.gameObject);
            }
            foreach (var item in currentblockLinkList)
            {
                if (item && item.col)
                {
                    item.col.enabled = false;
                    toRemove.Enqueue(item.gameObject);
                }
            }
            currentlevelFragMainList.Clear();
            currentblockLinkList.Clear();

            // When lastEndFrag refers to an object, the level restarts at its right edge on the
            // ground plane; otherwise LevelOnePos keeps its value and the level is rebuilt from
            // the same start.
            if (lastEndFrag)
            {
                LevelOnePos = lastEndFrag.right.position;
                LevelOnePos.y = 0;
            }

            while (toRemove.Count > 0)
            {
                // Each Destroy is wrapped separately, so one failure is logged and the rest of the
                // queue is still emptied.
                try
                {
                    Object.Destroy(toRemove.Dequeue());
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }

            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);

            LastLeftPosPointer = LevelOnePos;

            levelCfg = await InstantiateLevel(dt.isCurrentLevelRnd,dt.currentLevel, currentlevelFragMainList, currentblockLinkList);
            LevelTwoPos = LastLeftPosPointer;
            
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            
            await GenerateEndFrag(true);
            await GenerateBaifenbi();
            LevelTwoPos = LastLeftPosPointer;
            SetFarGroundTran();
            AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier()
            {
                compTier = 1
            });
            
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            
            Game.GetMgr<BlockMainMgr>().shouldRemove = true;
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            if (Game.GetMgr<BlockMainMgr>(out var mgr))
            {
                mgr.Core(EncoreMain.instance.rb.position, EncoreMain.instance.rb.position);
            }

            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);

            Game.delegateMgr.Fire<AllDelegate.Level_LoseGenerate>(new AllDelegate.Level_LoseGenerate() { isStart = false });
        }

        /// <summary>
        /// Each flag is cleared before awaiting, so a repeated BeforeGameStart with no new game-end
        /// popup in between builds nothing, and a call made during a rebuild does not start a
        /// second one. If neither flag is set, nothing happens.
        /// </summary>
        private async UniTask BeforeGameStart(AllDelegate.BeforeGameStart obj)
        {
            if (obj.lastIsWin)
            {
                if (winGen)
                {
                    winGen = false;

                    await WinGenerate(obj);

                }
            }
            else
            {
                if (LoseGen)
                {
                    LoseGen = false;

                    await LoseGenerate(obj);

                }
            }
        }
        /// <summary>
        /// Places the end piece so that its left anchor sits on LevelTwoPos. If the prefab's pivot
        /// is 3 units right of its left anchor, xOffset is (3,0,0) and the piece ends up at
        /// LevelTwoPos plus 3. The slider reads levelCfg.scoreNeed, so InstantiateLevel must have
        /// assigned levelCfg first.
        /// </summary>
        async UniTask GenerateEndFrag(bool lastLeftPos)
        {
            var end = Object.Instantiate(await Resources.LoadAsync<GameObject>("EndPointPrefab").ToTask(),
                LevelTwoPos,
                Quaternion.identity, fragParent);
            var endFrag = end.GetComponent<LevelFragMain>();
            if (endFrag)
            {
                // Only one end piece is kept; the previous one is destroyed when it is replaced.
                if (endPoint)
                {
                    Object.Destroy(endPoint.gameObject);
                }
                endPoint = endFrag;
                var xOffset = endFrag.transform.position - endFrag.left.position;
                xOffset.y = 0;
                endFrag.transform.position = LevelTwoPos + xOffset;
                if (lastLeftPos)
                {
                    LastLeftPosPointer = endFrag.right.position;
                    LastLeftPosPointer.y = 0;
                }
                end.name = "EndPoint";

                foreach (var item in endFrag.enemies)
                {
                    item.sharedMaterial = ColorSet.instance.enemy;
                }
                foreach (var item in endFrag.grounds)
                {
                    item.sharedMaterial = ColorSet.instance.ground;
                }
                if(endFrag.chessboard)endFrag.chessboard.sharedMaterial=ColorSet.instance.end;
                
                end.GetComponentInChildren<UI_ScoreSlider>(true)?.ShowValue(levelCfg.scoreNeed);
            }
        }
        /// <summary>
        /// The x width of the end piece measured on entry; in this code it is only logged.
        /// </summary>
        private Vector3 endOffset;
        /// <summary>
        /// Runs once on game entry. It indexes every fragment prefab, builds the first level at the
        /// origin, creates the two ground strips, and then enables block removal.
        /// </summary>
        async UniTask OnGameEntry(AllDelegate.GameEntry obj)
        {

            var aaMgr = Game.aaMgr;
            var task1 = aaMgr.LoadResourceLocations("Level_t1").ToTask();
            var task2 = aaMgr.LoadResourceLocations("Level_t2").ToTask();
            var task4 = aaMgr.LoadResourceLocations("Level_t4").ToTask();
            var task8 = aaMgr.LoadResourceLocations("Level_t8").ToTask();
            var task16 = aaMgr.LoadResourceLocations("Level_t16").ToTask();
            var task32 = aaMgr.LoadResourceLocations("Level_t32").ToTask();
            var taskArr = new[] {task1, task2,task4,task8,task16,task32};
            // The six location loads run together. If the wait is cancelled, nothing is indexed,
            // but the level is still generated.
            var t = await UniTask.WhenAll(taskArr).SuppressCancellationThrow();
            if (!t.IsCanceled)
            {
                // Label suffixes 1, 2, 4, 8, 16 and 32 map in order to the types One through Six.
                AddLevelFrag(LevelFragType.One, task1);
                AddLevelFrag(LevelFragType.Two, task2);
                AddLevelFrag(LevelFragType.Three, task4);
                AddLevelFrag(LevelFragType.Four, task8);
                AddLevelFrag(LevelFragType.Five, task16);
                AddLevelFrag(LevelFragType.Six, task32);
            }
            
            
            
            LastLeftPosPointer = Vector3.zero;
            LevelOnePos = LastLeftPosPointer;
            levelCfg = await InstantiateLevel(obj.isCurrentLevelRnd,obj.currentLevel, currentlevelFragMainList, currentblockLinkList);
            LevelTwoPos = LastLeftPosPointer;
            await GenerateEndFrag(true);
            endOffset = LastLeftPosPointer - LevelTwoPos;
            
            Log.Debug( $"end offset : {endOffset}");
            LevelTwoPos = LastLeftPosPointer;
            await GenerateBaifenbi();

            // The same FarGroundTran prefab is instantiated twice: one copy is placed right of the
            // level end and the other left of the start.
            var  GOFar = Object.Instantiate(await
                Resources.LoadAsync<GameObject>("FarGroundTran").ToTask(), envParent);
            var meshList = GOFar.GetComponentsInChildren<MeshRenderer>();
            foreach (var item in meshList)
            {
                item.sharedMaterial = ColorSet.instance.ground;
            }
            farGroundTran=GOFar.transform;
            var cols = GOFar.GetComponentsInChildren<Collider>();
            // The prefab needs at least one collider, because Max and Min on an empty sequence
            // throw.
            var maxX = cols.Max(x => x.bounds.max.x);
            var minX = cols.Min(x => x.bounds.min.x);

            // This is half of the total collider width. For colliders spanning x -40 to 40 it is
            // 40, so each strip's center sits 40 units beyond the level edge.
            farGroundXSize = (maxX - minX)/2;
            Log.Test(farGroundXSize);

            var GONear = Object.Instantiate(await
                Resources.LoadAsync<GameObject>("FarGroundTran").ToTask(), envParent);
            var meshList2 = GONear.GetComponentsInChildren<MeshRenderer>();
            foreach (var item in meshList2)
            {
                item.sharedMaterial = ColorSet.instance.ground;
            }

            nearGroundTran = GONear.transform;

            SetFarGroundTran();

            // PreloadNext is fired and two frames pass before Core runs against the new blocks.
            await Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.PreloadNext);
            await UniTask.DelayFrame(2, PlayerLoopTiming.Update);
            if (Game.GetMgr<BlockMainMgr>(out var mgr))
            {
                mgr.Core(EncoreMain.instance.rb.position, EncoreMain.instance.rb.position);
            }

            AllDelegate.LevelChangeCompTier?.Invoke(new AllDelegate.Level_ChangeCompTier()
            {
                compTier = 1
            });

            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);

            Game.GetMgr<BlockMainMgr>().shouldRemove = true;
        }

        /// <summary>
        /// Both strips must have been created by OnGameEntry first. With LevelOnePos at the origin
        /// and farGroundXSize at 40, the near strip lands at (-40, -0.5, 0).
        /// </summary>
        void SetFarGroundTran()
        {
            farGroundTran.position = LevelTwoPos + new Vector3(farGroundXSize, -0.5f, 0);
            nearGroundTran.position = LevelOnePos + new Vector3(-farGroundXSize, -0.5f, 0);
        }

        /// <summary>
        /// Exactly one of the two flags ends up set, choosing the path the next BeforeGameStart
        /// takes. The percent markers of the finished level are removed here.
        /// </summary>
        void OnGameEndUIPop(AllDelegate.GameEndUIPop obj)
        {
            if (obj.isWin)
            {
                winGen = true;
                LoseGen = false;
            }
            else
            {
                winGen = false;
                LoseGen = true;
            }
            
            foreach (var item in percentList)
            {
                Object.Destroy(item);
            }
            percentList.Clear();
        }
        public bool winGen = false;
        public bool LoseGen = false;

        /// <summary>
        /// Each entry pairs a fragment's left-edge x with the fragment itself. The start fragment
        /// is included.
        /// </summary>
        [ShowInInspector] List<(float XPos, LevelFragMain lfm)> currentlevelFragMainList;
        [ShowInInspector] public List<BlockMain> currentblockLinkList;

        /// <summary>
        /// LevelOnePos is the level start and LevelTwoPos is the level end. LastLeftPosPointer is
        /// the attach point for the next fragment and is always kept at y 0.
        /// </summary>
        public Vector3 LevelOnePos;
        public Vector3 LevelTwoPos;
        public Vector3 LastLeftPosPointer;

        [SerializeField] LevelFragMain endPoint;
        [SerializeField] LevelFragMain lastEndFrag;

        private List<string> levelFrags;
        /// <summary>
        /// The pool that random levels draw from.
        /// </summary>
        private List<string> levelFragsToRnd;
        /// <summary>
        /// Maps a fragment type and a number string, such as "61", to the prefab location; config
        /// fragment entries are resolved through it.
        /// </summary>
        private Dictionary<(LevelFragType, string), string> levelFragsByTypeLevel;
        private LevelConfig[] levelConfigList;

        public Transform envParent;
        public Transform fragParent;
        private Transform farGroundTran;
        private Transform nearGroundTran;
        private float farGroundXSize;
        public Vector3 blockPos;

        public List<GameObject> percentList;
        public LevelConfig levelCfg;

        /// <summary>
        /// Objects waiting for destruction; the generate methods empty it.
        /// </summary>
        private Queue<GameObject> toRemove;

        /// <summary>
        /// Called only after WhenAll has completed, so reading Result does not wait. Each
        /// InternalId must contain at least one '/'. For a path ending "t8/f61.prefab", the folder
        /// is t8 and the level is "61", the prefab counts as a main fragment, and since 61 lies in
        /// 61 to 75 inside t8 it is kept out of the random pool.
        /// </summary>
        void AddLevelFrag(LevelFragType type, UniTask<IList<IResourceLocation>> res)
        {
            foreach (var item in res.Result)
            {
                var tmpArr = item.InternalId.Split('/');
                var fileName = tmpArr[tmpArr.Length - 1];
                var folder = tmpArr[tmpArr.Length - 2];
                // Drops the first character and the extension, so "f61.prefab" gives "61". This
                // value is the level part of the levelFragsByTypeLevel key.
                var fragLvl = fileName.Split('.')[0].Remove(0,1);

                // Names starting with "f0" are only reachable through levelFragsByTypeLevel, never as main
                // or random fragments.
                if (fileName.StartsWith("f")&&!fileName.StartsWith("f0"))
                {
                    //都可以作为主关卡
                    levelFrags.Add(item.InternalId);

                    // Names starting with "f" but not "f0" must continue with digits, or the
                    // conversion throws.
                    var fragValue = Convert.ToInt32(fragLvl);

                    var ok61and75 = fragValue >= 61 && fragValue <= 75;
                    //如果t8 并且是61到75f的关卡 则不是随机关卡
                    var isTerminater=folder.StartsWith("t8")&&ok61and75;

                    if (!isTerminater)
                    {
                        levelFragsToRnd.Add(item.InternalId);
                    }
                }

                // Dictionary.Add throws if two files share a type and a number.
                levelFragsByTypeLevel.Add((type, fragLvl),item.InternalId);
            }
        }

        /// <summary>
        /// Lays out one whole level from LastLeftPosPointer and returns its config with scoreNeed
        /// filled in. It applies the ignored-level shift, chooses up to six fragment paths, loads
        /// the start piece, then instantiates the body fragments in order until the first missing
        /// path. Fragments are created inactive and are all activated at the end.
        /// </summary>
        private async UniTask<LevelConfig> InstantiateLevel(bool isRndLevel,int levelIndex,List<(float XPos, LevelFragMain lfm)> levelFragMainList, List<BlockMain> blockLinkList)
        {
            GetRealLevelIndex(ref levelIndex);
            
            Log.Test($"准备生成 ： {levelIndex}");
            var lvCfg = GetLevelByIndex(levelIndex,isRndLevel);
            var levelPrefabQueue = new Queue<string>();
            int scoreNeed =0;
            List<BlockMain> blockArr = null;
            
            // Next(1, 101) rolls 1 to 100, and the fragment is skipped when the roll is below
            // percent. So 0 never skips, 10 skips 9% of the time, and 80 skips 79%. Because the
            // queue loop stops at the first null, a skip ends the level there.
            string GetRndFragPath(LevelFragType t,int percent, int score,Random sRnd)
            {
                if (sRnd.Next(1, 101) < percent)
                {
                    return null;
                }
                else
                {
                    var idx = sRnd.Next(0, levelFragsToRnd.Count);
                    var path = levelFragsToRnd[idx];
                    Log.Debug($"随机关卡 {t} ： {path}");
                    return path;
                }
            }
            
            // Picks one of the slot's entries with the seeded generator. An empty or null slot
            // yields null, which ends the level at that slot.
            string GetFragPath(string[] arr,Random sRnd)
            {
                if (arr == null||arr.Length==0)
                    return null;
				var idx = sRnd.Next(0, arr.Length);
                return ParseFragIndex(arr[idx]);
            }
            // An entry such as "3-12" gives the enum value 3 and the key (type, "12"). A key that
            // is not indexed returns null.
            string ParseFragIndex(string fragIndex)
            {
	            var parts = fragIndex.Split('-');
	            var t = (LevelFragType) Mathf.FloorToInt(int.Parse(parts[0]));
	            var lvl = Mathf.FloorToInt(int.Parse(parts[1]));
	            if (levelFragsByTypeLevel.TryGetValue((t, lvl.ToString()), out var s))
	            {
		            return s;
	            }

	            return null;
            }
            
            // Instantiates through the addressables manager at the cursor, then shifts the
            // fragment so its left anchor meets the cursor and moves the cursor to its right
            // anchor. If the component is missing, an error is logged, the cursor stays put and
            // null is returned.
            async UniTask<LevelFragMain> GenFragAsync(object path, string name)
            {
                var f = await Game.aaMgr.Instantiate(path, LastLeftPosPointer, Quaternion.identity,fragParent).ToTask();
                var lfMain = f.GetComponent<LevelFragMain>();
                if (lfMain)
                {
                    lfMain.gameObject.SetActive(false);
                    var offsetX = lfMain.transform.position - lfMain.left.position;
                    offsetX.y = 0;
                    lfMain.transform.position = LastLeftPosPointer + offsetX;
                    LastLeftPosPointer = lfMain.right.position;
                    LastLeftPosPointer.y = 0;

                    f.name = name;

                    levelFragMainList.Add((lfMain.left.transform.position.x, lfMain));

                    // The auto ground spans from the left anchor to the right anchor at y -0.5.
                    // With the left at x 20 and the right at x 32, it is centered at 26 with an x
                    // scale of 12.
                    if (lfMain.autoGround)
                    {
                        var groundGo = GameObject.Instantiate(await
                            Resources.LoadAsync<GameObject>("FragGround").ToTask(), lfMain.transform);
                        var ground = groundGo.GetComponent<BoxCollider>();
                        ground.transform.position =
                            new Vector3((lfMain.right.transform.position.x + lfMain.left.transform.position.x) / 2, -0.5f,
                                0);
                        float xSize = lfMain.right.transform.position.x - lfMain.left.transform.position.x;
                        ground.transform.localScale = new Vector3(xSize, 1, ground.transform.localScale.z);
                        lfMain.groundCol = ground;
                        ground.GetComponent<MeshRenderer>().sharedMaterial=ColorSet.instance.ground;
                    }

                    lfMain.blockArr = lfMain.blockArr.Select(x =>
                    {
                        return x;
                    }).ToArray();
                    // blockArr is created before the first fragment is loaded, so it is not null
                    // when this runs.
                    blockArr.AddRange(lfMain.blockArr);
                    scoreNeed += lfMain.totallyScore;
                }
                else
                {
                    Log.Error("你忘记加LevelFragMain了");
                }
                return lfMain;
            }

            // Same placement as GenFragAsync, but it loads through Resources and adds nothing to
            // scoreNeed, so the start piece contributes blocks but no score.
            async UniTask<LevelFragMain> LoadFragAsync(string path, string name)
            {
                var fPrefab = await Resources.LoadAsync<GameObject>(path).ToTask();
                var f = GameObject.Instantiate(fPrefab, LastLeftPosPointer, Quaternion.identity,fragParent);
                var lfMain = f.GetComponent<LevelFragMain>();
                if (lfMain)
                {
                    lfMain.gameObject.SetActive(false);
                    var offsetX = lfMain.transform.position - lfMain.left.position;
                    offsetX.y = 0;
                    lfMain.transform.position = LastLeftPosPointer + offsetX;
                    LastLeftPosPointer = lfMain.right.position;
                    LastLeftPosPointer.y = 0;

                    f.name = name;

                    levelFragMainList.Add((lfMain.left.transform.position.x, lfMain));

                    if (lfMain.autoGround)
                    {
                        var groundGo = GameObject.Instantiate(await
                            Resources.LoadAsync<GameObject>("FragGround").ToTask(), lfMain.transform);
                        var ground = groundGo.GetComponent<BoxCollider>();
                        ground.transform.position =
                            new Vector3((lfMain.right.transform.position.x + lfMain.left.transform.position.x) / 2, -0.5f,
                                0);
                        float xSize = lfMain.right.transform.position.x - lfMain.left.transform.position.x;
                        ground.transform.localScale = new Vector3(xSize, 1, ground.transform.localScale.z);
                        lfMain.groundCol = ground;
                        ground.GetComponent<MeshRenderer>().sharedMaterial=ColorSet.instance.ground;
                    }

                    lfMain.blockArr = lfMain.blockArr.Select(x =>
                    {
                        return x;
                    }).ToArray();
                    blockArr.AddRange(lfMain.blockArr);
                }
                else
                {
                    Log.Error("你忘记加LevelFragMain了");
                }
                return lfMain;
            }


            if (isRndLevel)
            {
                // The seed depends only on levelIndex and the two counters, so the same values
                // produce the same fragments. Slot chances of skipping rise from 0 to 79%.
                var sRnd=new Random(levelIndex+(Mathf.FloorToInt(Mathf.Pow(Game.SingletonMgrComp.m_gameCommonConfig.curMaxLevel-Game.SingletonMgrComp.levelIgonreCount,levelIndex))));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,0,50,sRnd));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,0,50,sRnd));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,0,50,sRnd));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,10,50,sRnd));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,50,50,sRnd));
                levelPrefabQueue.Enqueue(GetRndFragPath(LevelFragType.One,80,50,sRnd));
            }
            else
            {
                // Seeding with the level index makes a config-backed level choose the same
                // variants each time it is built.
                var sRnd=new Random(levelIndex);
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_1,sRnd));
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_2,sRnd));
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_3,sRnd));
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_4,sRnd));
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_5,sRnd));
                levelPrefabQueue.Enqueue(GetFragPath(lvCfg.fragment_6,sRnd));
            }

            blockArr = new List<BlockMain>();

            var startPrefabPath = "StartPointPrefab";
            // InstantiateLevel accesses the start fragment right after loading without a null
            // check, so the StartPointPrefab must carry a LevelFragMain.
            var start = await LoadFragAsync(startPrefabPath, levelIndex + ": START");

            var startCube=start.GetComponentInChildren<Env_StartPCube>(true);
            if (startCube)
            {
                startCube.CoreFunc(isRndLevel,levelIndex);
            }

            while (levelPrefabQueue.Count > 0)
            {
	            string curData = levelPrefabQueue.Dequeue();
	            if(string.IsNullOrEmpty(curData))break;
                Log.Test(curData);
                // The name counts the fragment's position: after the first dequeue 5 remain,
                // giving ":1".
                await GenFragAsync(curData, $"{levelIndex}:{6-levelPrefabQueue.Count}");
            }

            // Summed fragment scores of 437 at a ratio of 0.2 give 87.4, which floors to 4 steps
            // of 20, so 80. Three tries then subtract 20 to give 60, and the result is never below
            // 20.
            scoreNeed = Mathf.FloorToInt(scoreNeed * scoreRatio / 20) * 20;//score should be :: 20 40 60 ...
            scoreNeed -= ((Mathf.Max(Game.SingletonMgrComp.singleLevelTryiedTimes, 1)) - 1) * 10;
            scoreNeed = Mathf.Max(20, scoreNeed);
            // For config-backed levels, this writes into the shared entry of levelConfigList.
            lvCfg.scoreNeed = scoreNeed;
            Log.Debug($"本关分数需求为： {scoreNeed}");
            {
                start.GetComponentInChildren<UI_Percent>(true)?.ShowTargetScore(isRndLevel,scoreNeed, Game.SingletonMgrComp.m_playerDt.showLevel);
                
                for (int i = 0; i < blockArr.Count; i++)
                {
                    blockLinkList.Add(blockArr[i]);
                }
            }
            // Every caller passes currentlevelFragMainList, so this activates the fragments built
            // above together with any already in the list.
            foreach (var item in currentlevelFragMainList)
            {
                item.lfm.gameObject.SetActive(true);
            }
            return lvCfg;
        }

        /// <summary>
        /// Level testing always returns entry 0. Random or out-of-range indices get a blank config,
        /// whose empty fragment slots stop the layout after the start piece on the non-random path.
        /// </summary>
        public LevelConfig GetLevelByIndex(int levelIndex,bool isRnd)
        {
            if (LevelTestHelper.instance.isLevelTesting)
            {
                return levelConfigList[0];
            }
            
            if (isRnd)
            {
                return new LevelConfig();
            }

            if (levelIndex >= 0 && levelIndex < levelConfigList.Length)
            {
                return levelConfigList[levelIndex];
            }
            else
            {
                return new LevelConfig();
            }
        }
    }
}
