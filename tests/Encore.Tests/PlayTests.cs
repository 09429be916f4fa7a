using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using MoreMountains.NiceVibrations;
using UnityEngine;
using Xunit;
using Program = Example.Program;
using State = ETModel.Encore.GameProcessMgrComp.EGameState;

namespace Encore.Tests
{
    /// <summary>
    /// Issue 4, jobs 1-4: start a run (UISub_ProcessPanel's slide area), steer (UISub_Input, EncoreSub_Move), absorb
    /// blocks and grow (EncoreSub_Composite, GameSingletonMgrComp, BlockMainMgr), fever (EncoreSub_Fever, UISub_Fever,
    /// UISub_FeverFx).
    /// </summary>
    public class PlayTests
    {
        static EncoreMain Ball => EncoreMain.instance;
        static Vector3 Pos => Ball.rb.position;
        static FollowMove Rig => UnityEngine.Object.FindObjectOfType<FollowMove>();
        static State GameState => Game.GameProcessMgrComp.fsmState;
        static T Sub<T>() where T : EncoreSub { Ball.TryGetSub<T>(out var s); return s; }
        static UIMain.State Panel(string ui) => Game.uiMgr.Get(ui).FsmState;

        /// <summary>The game in a fresh world at the main menu, its log silenced.</summary>
        static void Open()
        {
            Console.SetOut(new StringWriter());
            Program.Start();
            Program.Run("frames 300");
        }

        static void Go() => Program.Run("click UI/Dynamic/UI_Process/SlideImg");

        [Fact]
        public void APressOnTheSlideAreaStartsARunWithTheHudAndTheCameraRigFollowing() => FreshWorld.Run(typeof(PlayTests), nameof(StartBody));

        static void StartBody()
        {
            Open();
            var menu = Game.uiMgr.Get("UI_Process").GetSub<UISub_ProcessPanel>();
            Assert.Equal(State.MainMenu, GameState);
            Assert.True(menu.isDragToStart);
            Assert.Equal(UIMain.State.Closed, Panel("UI_Gaming"));

            Go();
            Assert.False(menu.isDragToStart);
            Program.Run("frames 120");
            Assert.Equal(State.NewGaming, GameState);
            foreach (var ui in new[] { "UI_Gaming", "UI_Score", "UI_Fever", "UI_Money" })
                Assert.Equal(UIMain.State.Showed, Panel(ui));
            var hud = UISub_Gaming.instance;
            Assert.Equal(("1", "2", "lv1", "0", "20"), (hud.top_numL.text, hud.top_numR.text, hud.lvlL.text, hud.bottom_numL.text, hud.bottom_numR.text));
            // The ball rolls forward; the rig trails it by 4 on x and takes its height and side.
            Assert.True(Pos.x > 1f, Pos.ToString());
            Assert.InRange(Pos.x - Rig.transform.position.x, 3.5f, 4.5f);
            Assert.Equal(Pos.y, Rig.transform.position.y, 3);
            Assert.Equal(Pos.z, Rig.transform.position.z, 3);

            // The slide area starts a run once: a second press while playing changes nothing.
            Go();
            Program.Run("frames 20");
            Assert.Equal(State.NewGaming, GameState);
        }

        [Fact]
        public void DraggingSteersTheBallAndAPressStopsIt() => FreshWorld.Run(typeof(PlayTests), nameof(SteerBody));

        static void SteerBody()
        {
            Open();
            Go();
            Program.Run("frames 200");
            var before = Pos;
            // The camera looks along +x: a drag to the right of the screen moves the ball to -z.
            Program.Run("drag 200 0 20");
            Assert.True(Pos.z < before.z - 0.5f, Pos.ToString());
            Assert.True(Ball.rb.velocity.z < 0);
            // A fast release keeps the ball sliding; a press on the input area stops it.
            Program.Run("frames 10");
            var sliding = Pos.z;
            Assert.True(sliding < before.z - 0.8f);
            Program.Run("drag 0 0 1");
            var stopped = Pos.z;
            Program.Run("frames 30");
            Assert.Equal(Vector3.zero, Ball.rb.velocity);
            Assert.Equal(stopped, Pos.z, 3);

            // A drag up the screen pushes the ball ahead of the rig, faster than the camera carries it.
            var lead = Pos.x - Rig.transform.position.x;
            Program.Run("drag 0 300 20");
            Program.Run("frames 10");
            Assert.True(Pos.x - Rig.transform.position.x > lead + 0.5f);
            Assert.True(Ball.rb.velocity.x > 0);
        }

        [Fact]
        public void ADragBackHoldsTheBallAtItsLeadOverThePusher() => FreshWorld.Run(typeof(PlayTests), nameof(PusherBody));

        static void PusherBody()
        {
            Open();
            Go();
            Program.Run("frames 200");
            Program.Run("drag 0 -900 40");
            var minOffset = Ball.encoreSettings.minOffset;
            Assert.Equal(3f, minOffset, 3);
            Assert.InRange(Pos.x - Rig.transform.position.x, minOffset - 0.3f, minOffset + 0.3f);
            Assert.True(Ball.rb.velocity.x >= 0);
            Assert.Equal(State.NewGaming, GameState);
        }

        [Fact]
        public void TouchingEdibleBlocksAbsorbsThemGrowsTheBallAndFeedsTheHud() => FreshWorld.Run(typeof(PlayTests), nameof(AbsorbBody));

        static void AbsorbBody()
        {
            Open();
            var cfg = Game.SingletonMgrComp.m_gameCommonConfig;
            var frags = Game.GetMgr<LevelFragMgrComp>();
            var blocks = Game.GetMgr<BlockMainMgr>();
            // At the menu, blocks within the enable distance are live and the rest wait inactive in the link list.
            Assert.NotEmpty(frags.currentblockLinkList);
            Assert.All(frags.currentblockLinkList, b => Assert.False(b.gameObject.activeSelf));
            Assert.All(frags.currentblockLinkList, b => Assert.True(b.transform.position.x >= cfg.blockEnableDistance));
            Assert.All(blocks.currentAllActiveBlocks, b => Assert.True(b.transform.position.x < cfg.blockEnableDistance));
            // A waiting block destroyed elsewhere leaves the link list when the ball moves.
            var gone = frags.currentblockLinkList.Last();
            UnityEngine.Object.Destroy(gone.gameObject);
            var waiting = frags.currentblockLinkList.Count;

            Go();
            bool popup = false, sound = false;
            Game.GetMgr<EncoreAudioMgrComp>().TryGetAudioSource("fx_collect", out var collect);
            for (int i = 0; i < 60; i++)
            {
                Program.Run("frames 10");
                popup |= UnityEngine.Object.FindObjectsOfType<UI_EatScoreWorld>().Length > 0;
                sound |= collect.isPlaying;
            }
            var level = Game.SingletonMgrComp.currentLevelDt;
            Assert.Equal(State.NewGaming, GameState);
            Assert.InRange(level.exp, 5, 19);
            Assert.Equal(1, level.compTier);
            // The ball grows with the exp: scale init * (1 + expan * Root(exp / base, root)).
            Assert.Equal(1f + 0.5f * Mathf.Sqrt(level.exp / 100f), Ball.transform.localScale.x, 3);
            Assert.Equal(level.exp / 20f, UISub_Gaming.instance.s.value, 3);
            Assert.InRange(UISub_InGameScorePanel.instance.slider1.value, (level.exp - 2) / 20f, level.exp / 20f + 1e-3f);
            Assert.True(popup && sound);
            Assert.Contains(HapticTypes.LightImpact, MMVibrationManager.Haptics);
            // Absorbed blocks ride with the ball, out of the level's lists.
            var eaten = Ball.compGroup.GetComponentsInChildren<BlockMain>(true);
            Assert.Equal(level.exp, eaten.Length);
            Assert.All(eaten, b => Assert.True(b.isComposited && b.CompareTag("结束仍掉") && !blocks.currentAllActiveBlocks.Contains(b)));
            // Each was moved toward the ball from where it touched it, so all sit on the ball.
            Assert.All(eaten, b => Assert.True((b.transform.position - Pos).magnitude < 2, b.transform.position + " " + Pos));
            // Blocks ahead were let in, and those left far behind were removed.
            Assert.True(frags.currentblockLinkList.Count < waiting);
            Assert.DoesNotContain(gone, frags.currentblockLinkList);
            var behind = Vector3.Min(Rig.transform.position, Pos).x + cfg.blockRemoveDistance - 2f;
            Assert.All(blocks.currentAllActiveBlocks, b => Assert.True(b.transform.position.x > behind));
        }

        [Fact]
        public void TierRisesAndFallsAtTheCompositeThresholds() => FreshWorld.Run(typeof(PlayTests), nameof(TierBody));

        static void TierBody()
        {
            Open();
            Go();
            Program.Run("frames 120");
            var mgr = Game.SingletonMgrComp;
            var level = mgr.currentLevelDt;
            Assert.Equal((0, 1), (level.exp, level.compTier));
            // Shipped CompositeConfig: tier 2 from exp 20, tier 3 from 60; a tier-1 block supplies 1.
            var block = UnityEngine.Object.FindObjectsOfType<BlockMain>().First(b => b.tier == 1);
            var seen = new List<(int exp, int tier)>();
            void Add(int n) { for (int i = 0; i < n; i++) { mgr.LevelDt_AddExp(block); seen.Add((level.exp, level.compTier)); } }
            void Remove(int n) { for (int i = 0; i < n; i++) { mgr.LevelDt_RemoveExp(block); seen.Add((level.exp, level.compTier)); } }

            Add(19);
            Assert.Equal((19, 1), seen.Last());
            Add(1);
            Assert.Equal((20, 2), seen.Last());
            Add(20);
            Assert.Equal((40, 2), seen.Last());
            Assert.Equal(0.5f, UISub_Gaming.instance.s.value, 3);
            Assert.Equal("lv2", UISub_Gaming.instance.lvlL.text);
            Add(20);
            Assert.Equal((60, 3), seen.Last());

            // Down: a tier is lost only below its own threshold.
            seen.Clear();
            Remove(41);
            Assert.Equal((59, 2), seen[0]);
            Assert.All(seen.Take(40), s => Assert.Equal(2, s.tier));
            Assert.Equal((19, 1), seen.Last());
            // Tier 1 is the floor: exp no longer drops.
            Remove(1);
            Assert.Equal((19, 1), seen.Last());
        }

        [Fact]
        public void ThreeFeverPickupsStartAFeverThatEatsHazardsAndEnds()
        {
            var data = ExampleRunner.NewDataFolder();
            FreshWorld.Run(typeof(PlayTests), nameof(SeedLevel9Body), data);
            FreshWorld.Run(typeof(PlayTests), nameof(FeverBody), data);
            Directory.Delete(data, true);
        }

        /// <summary>A device whose player has reached level 9 (fragments 2-3, 4-1, 2-2, 4-2: three pickups in 4-1).</summary>
        static void SeedLevel9Body()
        {
            Open();
            var p = Game.SingletonMgrComp.m_playerDt;
            p.currentLevel = p.showLevel = p.maxLevel = 9;
            Game.SingletonMgrComp.SavePlayerData();
        }

        static void FeverBody()
        {
            Open();
            Assert.Equal(9, Game.SingletonMgrComp.m_playerDt.currentLevel);
            var fever = Sub<EncoreSub_Fever>();
            var move = Sub<EncoreSub_Move>();
            var meter = Game.uiMgr.Get("UI_Fever").GetSub<UISub_Fever>();
            int Lit() => meter.img.Count(i => i.sprite == meter.imgSprite[0]);
            Go();
            var lit = new List<int>();
            for (int i = 0; i < 200 && !fever.isOnFever; i++)
            {
                Program.Run("frames 5");
                if (lit.LastOrDefault() != Lit()) lit.Add(Lit());
            }
            // The meter lights one image per pickup; the third pickup starts the fever and empties the count.
            Assert.True(fever.isOnFever);
            Assert.Equal(new[] { 1, 2, 3 }, lit);
            Assert.Equal(0, fever.feverIndex);
            Program.Run("frames 5");
            Assert.Equal(UIMain.State.Showed, Panel("UI_FeverFx"));
            Assert.True(meter.sliderGroup.gameObject.activeSelf && !meter.imgGroup.gameObject.activeSelf);
            Assert.InRange(meter.slider.fillAmount, 0.8f, 1f);
            // In fever the camera runs at three times its top speed.
            Assert.Equal(15f, move.j镜头速度, 3);
            var hazards = UnityEngine.Object.FindObjectsOfType<BlockMain>().Where(b => b.blockType == EBlockType.B变色).ToList();

            // Steering in fever keeps the ball 2 inside each road edge.
            var limit = Game.SingletonMgrComp.m_gameCommonConfig.roadWidth / 2 - 2;
            Program.Run("drag 600 0 20");
            Assert.InRange(Pos.z, -limit - 0.2f, -limit + 0.2f);
            Program.Run("drag -600 0 20");

            int picksInFever = GameObject.FindGameObjectsWithTag("Fever").Length;
            for (int i = 0; i < 600 && fever.isOnFever; i++) Program.Run("frames 1");
            Assert.False(fever.isOnFever);
            Assert.Equal(State.NewGaming, GameState);
            // Hazards came near were turned into food, pulled in and absorbed.
            Assert.Contains(hazards, h => h.isFevered && h.isComposited && h.blockType == EBlockType.C吃);
            // Pickups taken during the fever do not count toward the next one.
            Assert.True(picksInFever > 0);
            Assert.Empty(GameObject.FindGameObjectsWithTag("Fever"));
            Assert.Equal(0, fever.feverIndex);
            Assert.Equal(UIMain.State.Closed, Panel("UI_FeverFx"));
            Assert.True(meter.imgGroup.gameObject.activeSelf && !meter.sliderGroup.gameObject.activeSelf && Lit() == 0);
            Assert.True(move.j镜头速度 < 15f);
        }
    }
}
