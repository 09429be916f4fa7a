using System;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using UniRx.Async;
using UnityEngine;
using Xunit;
using Program = Example.Program;
using State = ETModel.Encore.GameProcessMgrComp.EGameState;

namespace Encore.Tests
{
    /// <summary>
    /// Issue 4, jobs 5-7: losing (a hazard or a fall), the one revive and the second loss, the retry, and the finish
    /// (thrown blocks counted, win or not enough score, the next level after a win). The example's level 2 has a
    /// hazard row across the middle lane, so a run that is not steered loses there; on level 1 the middle lane holds
    /// 19 edible blocks, one short of the least score need (20).
    /// </summary>
    public class LoseWinTests
    {
        /// <summary>A data folder whose saved player is at the level, with the remote settings given (JSON).</summary>
        static string Data(int level, string remote = "{}")
        {
            var data = ExampleRunner.NewDataFolder();
            var player = $"{{\"id\":0,\"currentLevel\":{level},\"showLevel\":{level},\"maxLevel\":{level},\"rndLevel\":0,\"isAudioOn\":true,\"isShakeOn\":true,\"isShakeOn2\":true,\"isRemoveAds\":false}}";
            File.WriteAllText(Path.Combine(data, "playerprefs.json"),
                "{\"int\":{},\"float\":{},\"string\":{\"ETModel.Common.PlayerData\":" + System.Text.Json.JsonSerializer.Serialize(player) + "}}");
            File.WriteAllText(Path.Combine(data, "remotesettings.json"), remote);
            return data;
        }

        static void Run(string body, string data)
        {
            try { FreshWorld.Run(typeof(LoseWinTests), body, data); }
            finally { Directory.Delete(data, true); }
        }

        // ---- helpers of the bodies (they run in the fresh world) ----

        static State Now => Game.GameProcessMgrComp.fsmState;
        static Rigidbody Ball => EncoreMain.instance.rb;
        static int ScoreNeed => Game.GetMgr<LevelFragMgrComp>().levelCfg.scoreNeed;

        static void Until(Func<bool> done, int frames = 3000)
        {
            for (int i = 0; i < frames && !done(); i += 5) Program.Run("frames 5");
            Assert.True(done(), $"not reached by frame {Time.frameCount}: state {Now}, ball {Ball.position}");
        }

        static void StartRun()
        {
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            Until(() => Now == State.NewGaming);
        }

        /// <summary>Steers between the two middle lanes (two blocks a row) over level 1's first two pieces.</summary>
        static void RunBetweenTheMiddleLanes()
        {
            Until(() => Ball.position.x > 10);
            Program.Run("drag -300 0 20");
            Program.Run("drag 0 0 1");
            Until(() => Ball.position.x > 53);
        }

        static StringWriter output;

        static void StartGame()
        {
            Console.SetOut(output = new StringWriter());
            Program.Start();
            Until(() => Now == State.MainMenu);
            Program.Run("frames 30");
        }

        /// <summary>What `screen` prints now (the game's output goes to the StringWriter that StartGame set).</summary>
        static string ScreenNow()
        {
            int from = output.GetStringBuilder().Length;
            Program.Run("screen");
            return output.ToString().Substring(from);
        }

        static string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        // ---- job 5: lose ----

        [Fact]
        public void JobLoseAHazardBurstsTheBallAndThePopupOffersARevive() => Run(nameof(LoseBody), Data(2));

        static void LoseBody()
        {
            StartGame();
            StartRun();
            Until(() => Now == State.GameLose_1);
            Program.Run("frames 60");
            var lost = ScreenNow();
            Assert.Contains("state GameLose_1", lost);
            Assert.Contains("fb_end_state=失败", output.ToString());
            // The ball burst into the 50 pool cubes of EncoreSub_Explosion; the ball and its blocks are hidden.
            Assert.Contains("cubes burst 50 bonus 0", lost);
            Assert.False(EncoreMain.instance.skinMesh.gameObject.activeSelf || EncoreMain.instance.compGroup.gameObject.activeSelf);
            // The lose popup with the revive offer (the rewarded ad is ready): "State" -1.
            Assert.Contains("panel UI_Process Showed anim Lose\n", lost);
            Assert.Contains("Title \"FAILED\"", lost);
            Assert.Contains("SlideText \"Drag to restart\"", lost);
            Assert.DoesNotContain("Exception", output.ToString());
        }

        // ---- job 6: revive once, lose again, retry ----

        [Fact]
        public void JobReviveOnceThroughARewardedAdThenASecondLossHasNoReviveAndARetryLowersTheNeed() =>
            Run(nameof(ReviveBody), Data(2, "{\"scoreRatio\": 0.6}"));

        static void ReviveBody()
        {
            StartGame();
            StartRun();
            Until(() => Now == State.GameLose_1);
            Program.Run("frames 60");
            Program.Run("click UI/Dynamic/UI_Process/Revive");
            Until(() => Now == State.ReviveGameing, 30);
            Program.Run("frames 30");
            var revived = ScreenNow();
            Assert.Equal(1, IronSource.Agent.Calls.Count(c => c == "showRewardedVideo"));
            Assert.Contains("[FB] fb_mobile_level_revive", output.ToString());
            Assert.Contains("panel UI_Gaming Showed", revived);
            Assert.True(EncoreMain.instance.skinMesh.gameObject.activeSelf);

            // The same hazard row lies ahead: the second loss offers no revive, the panel goes back to "Main".
            Until(() => Now == State.GameLose_2);
            Program.Run("frames 60");
            var lostAgain = ScreenNow();
            Assert.Contains("fb_end_state=二次失败", output.ToString());
            Assert.Contains("panel UI_Process Showed anim Main\n", lostAgain);
            Assert.Contains("Title \"GAME OVER\"", lostAgain);
            Assert.Contains("SlideText \"DRAG TO START\"", lostAgain);

            // The retry rebuilds level 2 from its start with its progress markers, its need 10 lower (40 on the first try).
            StartRun();
            Program.Run("frames 60");
            var retry = ScreenNow();
            Assert.Matches(@"ball \([0-9]\.\d\d, [0-9.]+, [0-9.-]+\) state NewGaming level 2 pieces 5 scoreNeed 30", retry);
            Assert.Contains("Target \"TARGET 0/30\"", retry);
            Assert.Contains("Text Baifenbi(Clone)/Canvas/Percent", retry);
            Assert.DoesNotContain("Exception", output.ToString());
        }

        // ---- job 7: win at the finish ----

        /// <summary>
        /// Steered between the two middle lanes (two blocks a row) over the first two pieces and back to the middle
        /// before the third piece's hazard rows, the ball carries more than the need of 20 to the finish.
        /// </summary>
        [Fact]
        public void JobWinAtTheFinishCountsTheThrownBlocksRaisesTheLevelAndBuildsTheNextAfterIt() =>
            Run(nameof(WinBody), Data(1));

        static void WinBody()
        {
            StartGame();
            StartRun();
            RunBetweenTheMiddleLanes();
            Program.Run("drag 300 0 20");
            Program.Run("drag 0 0 1");
            var frags = Game.GetMgr<LevelFragMgrComp>();
            var carried = EncoreMain.instance.GetComponent<EncoreSub_Composite>().compBlockList;
            var finish = frags.LevelTwoPos;
            Until(() => Now == State.GameEnd);
            int count = carried.Count;
            Assert.InRange(count, 21, 40);
            Assert.True(Game.GameProcessMgrComp.isToWin);

            // Thrown, collected at the finish and eaten in bites: the finish bar fills, bonus cubes and coins fly.
            Program.Run("frames 40");
            var biting = ScreenNow();
            Assert.Matches(@"ScoreBar/Slider 0\.[1-9]\d", biting);
            Assert.Matches(@"cubes burst 0 bonus [1-9]", biting);
            Until(() => frags.winGen, 900);
            Assert.Equal(count, Game.SingletonMgrComp.currentLevelDt.score);
            Assert.True(carried.All(b => !b));

            // The ground particle groups follow the one-shot group 1.5 s apart.
            Program.Run("frames 300");
            var won = ScreenNow();
            Assert.Contains("Title \"LEVEL COMPLETE\"", won);
            Assert.Contains("TitleMsg \"Awesome!\"", won);
            Assert.Contains("finish effects Once,Ground1,Ground2,Ground3 hammers chuizi_win,chuizi_win,chuizi_win", won);
            Assert.Contains("state GameEnd level 2", won);
            Assert.True(Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount > 0);
            Assert.Equal(1, Game.SingletonMgrComp.levelPassed);
            Assert.Contains("\\u0022currentLevel\\u0022:2", File.ReadAllText(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH")));

            // The next start builds level 2 (config 2) from the old finish's end on.
            StartRun();
            Program.Run("frames 60");
            Assert.Equal(finish, frags.LevelOnePos);
            Assert.Equal("1-2", frags.levelCfg.fragment_1.Single());
            Assert.Contains("FragParent/2: START", ScreenNow());
            Assert.InRange(Ball.position.x, finish.x - 20, finish.x);
        }

        // ---- the score need ----

        /// <summary>
        /// Level 2's pieces hold 80 edible blocks; with scoreRatio 0.6 that is 48, rounded down to a multiple of 20:
        /// 40. Each retry of the same level takes 10 off (30, 20), and the need never falls below 20.
        /// </summary>
        [Fact]
        public void ScoreNeedRoundsDownToTwentiesAndEachRetryTakesTenOffDownToTwenty() =>
            Run(nameof(ScoreNeedBody), Data(2, "{\"scoreRatio\": 0.6}"));

        static void ScoreNeedBody()
        {
            StartGame();
            var needs = new System.Collections.Generic.List<int> { ScoreNeed };
            for (int i = 0; i < 3; i++)
            {
                StartRun();
                Until(() => Now == State.GameLose_1);
                Program.Run("frames 90");
                StartRun();
                Program.Run("frames 60");
                needs.Add(ScoreNeed);
            }
            Assert.Equal(new[] { 40, 30, 20, 20 }, needs);
            Assert.Equal(4, Game.SingletonMgrComp.singleLevelTryiedTimes);
            Assert.Equal("TARGET 0/20", Text("FragParent/2: START/Banner/Target"));
        }

        // ---- a fall, and where the revive puts the ball ----

        /// <summary>
        /// A fast drag sideways keeps the ball going off the road, where nothing holds it up: it falls below the floor,
        /// and that is a loss. The revive point is the recorder's last sample moved 2 back, with z kept 2 inside the
        /// road's edge (roadWidth 10: 3) and y between 1 and 2; from there the ball drops back onto the road.
        /// </summary>
        [Fact]
        public void AFallOffTheRoadLosesAndTheReviveComesBackTwoBehindOntoTheRoad() =>
            Run(nameof(FallAndReviveBody), Data(1));

        static void FallAndReviveBody()
        {
            StartGame();
            StartRun();
            Program.Run("frames 200");
            Program.Run("drag 400 0 10");
            Until(() => Now == State.GameLose_1, 300);
            Assert.True(Ball.position.y < -3.5f && Math.Abs(Ball.position.z) > 5);

            var probe = new GameObject("probe").AddComponent<NeeMono>();
            Vector3? revive = null;
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(probe, r => revive = r.positon);
            var last = EncoreMain.instance.GetComponent<EncroreSub_RecordPosition>().GetRevivePos(0);
            Program.Run("frames 90");
            Program.Run("click UI/Dynamic/UI_Process/Revive");
            Until(() => revive != null, 30);
            Assert.Equal(State.ReviveGameing, Now);
            Assert.Equal(new Vector3(last.x - 2, Mathf.Clamp(last.y, 1, 2), Math.Sign(last.z) * 3), revive.Value);
            Program.Run("frames 60");
            Assert.Equal(State.ReviveGameing, Now);
            Assert.InRange(Ball.position.y, 0, 0.6f);
        }

        // ---- win or not enough score ----

        /// <summary>
        /// Level 1's middle lane holds 19 edible blocks against a need of 20: the finish still throws and counts all
        /// 19 (each collected once), but the result is a loss: the popup says game over, the level stays, and the next
        /// start rebuilds level 1 from its start.
        /// </summary>
        [Fact]
        public void ReachingTheFinishShortOfTheNeedCountsTheBlocksButIsNoWin() =>
            Run(nameof(NotEnoughScoreBody), Data(1));

        static void NotEnoughScoreBody()
        {
            StartGame();
            StartRun();
            var carried = EncoreMain.instance.GetComponent<EncoreSub_Composite>().compBlockList;
            Until(() => Now == State.GameEnd);
            Assert.Equal(19, carried.Count);
            Until(() => Game.GetMgr<LevelFragMgrComp>().LoseGen, 600);

            Assert.False(Game.GameProcessMgrComp.isToWin);
            Assert.Equal(19, Game.SingletonMgrComp.currentLevelDt.score);
            Assert.True(carried.All(b => !b), "every thrown block was eaten at the finish");
            Assert.False(Game.GetMgr<LevelFragMgrComp>().winGen);
            Program.Run("frames 30");
            Assert.Equal("GAME OVER", Text("UI/Dynamic/UI_Process/Title"));
            Assert.Equal((1, 1, 0), (Game.SingletonMgrComp.m_playerDt.currentLevel, Game.SingletonMgrComp.m_playerDt.showLevel, Game.SingletonMgrComp.levelPassed));

            StartRun();
            Program.Run("frames 60");
            Assert.InRange(Ball.position.x, 0, 3);
            Assert.Equal("1-1", Game.GetMgr<LevelFragMgrComp>().levelCfg.fragment_1.Single());
        }

        /// <summary>
        /// A try that met the need and then fell leaves no win to the retry: run by the road's edge (z over 4), where
        /// it eats nothing, the retry reaches the finish short of the need (20) and ends in game over.
        /// </summary>
        [Fact]
        public void ARetryThatEatsNothingEndsShortOfTheNeedAfterATryThatMetIt() => Run(nameof(RetryBody), Data(1));

        static void RetryBody()
        {
            StartGame();
            StartRun();
            RunBetweenTheMiddleLanes();
            Assert.True(Game.GameProcessMgrComp.isToWin);
            Program.Run("drag 600 0 10");
            Until(() => Now == State.GameLose_1, 300);
            Program.Run("frames 60");

            StartRun();
            Program.Run("frames 60");
            foreach (var dx in new[] { -700, -300 })
            {
                Program.Run($"drag {dx} 0 20");
                Program.Run("drag 0 0 1");
            }
            Assert.True(Ball.position.z > 4);
            Until(() => Now == State.GameEnd);
            Assert.Empty(EncoreMain.instance.GetComponent<EncoreSub_Composite>().compBlockList);
            Program.Run("frames 90");
            Assert.Contains("fb_end_state=分数不足失败", output.ToString());
            Assert.Equal("GAME OVER", Text("UI/Dynamic/UI_Process/Title"));
        }

        // ---- ignored levels ----

        /// <summary>
        /// Remote IgnoreLevels "1,x,-2" ignores config 1 (the bad entries are dropped): level 1 is built from config 2
        /// (1-2, 2-1, 2-2), and the level cap (curMaxLevel 20) drops by one, so a win at level 19 keeps the level at
        /// 19 and goes on with random level 1 while the shown level rises to 20.
        /// </summary>
        [Fact]
        public void IgnoredLevelsShiftTheLevelIndexAndLowerTheCap() =>
            Run(nameof(IgnoredLevelsBody), Data(1, "{\"IgnoreLevels\": \"1,x,-2\"}"));

        static void IgnoredLevelsBody()
        {
            StartGame();
            var cfg = Game.GetMgr<LevelFragMgrComp>().levelCfg;
            Assert.Equal(new[] { "1-2", "2-1", "2-2" }, new[] { cfg.fragment_1, cfg.fragment_2, cfg.fragment_3 }.Select(f => f.Single()));
            Assert.Equal(1, Game.SingletonMgrComp.levelIgonreCount);

            var player = Game.SingletonMgrComp.m_playerDt;
            player.currentLevel = player.showLevel = 19;
            Game.SingletonMgrComp.PlayerDt_LevelUp().Forget();
            Program.Run("frames 2");
            Assert.Equal((19, 1, 20), (player.currentLevel, player.rndLevel, player.showLevel));
            var next = Game.SingletonMgrComp.GetGenerateLevelInfo();
            Assert.Equal((1, true), (next.currentLevel, next.isCurrentLevelRnd));
        }
    }
}
