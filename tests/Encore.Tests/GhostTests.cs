using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ETModel;
using ETModel.Encore;
using UnityEngine;
using Xunit;
using Program = Example.Program;

namespace Encore.Tests
{
    /// <summary>Issue 7: ghost runs (EncroreSub_RecordPosition → EnocreRecordDataMgrComp → EncoreSub_RecordMove).</summary>
    public class GhostTests
    {
        static StringWriter log;
        static EnocreRecordDataMgrComp Records => Game.GetMgr<EnocreRecordDataMgrComp>();

        /// <summary>The game in a fresh world, at the main menu, its log captured.</summary>
        static void Open()
        {
            log = new StringWriter();
            Console.SetOut(log);
            Program.Start();
            Program.Run("frames 300");
        }

        /// <summary>The slide on the main menu or the result popup starts a run; returns once GameStartNew went out.</summary>
        static void StartRun()
        {
            int before = Regex.Matches(log.ToString(), "Fsm OnActivate: NewGaming").Count;
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            for (int i = 0; i < 300 && Regex.Matches(log.ToString(), "Fsm OnActivate: NewGaming").Count == before; i++)
                Program.Run("frames 1");
            Assert.Equal(GameProcessMgrComp.EGameState.NewGaming, Game.GameProcessMgrComp.fsmState);
        }

        /// <summary>The run is lost after the given frames (the trigger a hazard block or a fall fires).</summary>
        static void LoseAfter(int frames)
        {
            Program.Run($"frames {frames}");
            Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameLose);
            // The lose popup (and its slide to retry) comes a second later.
            Program.Run("frames 90");
            Assert.Equal(GameProcessMgrComp.EGameState.GameLose_1, Game.GameProcessMgrComp.fsmState);
        }

        static EncoreSub_RecordMove[] Ghosts => UnityEngine.Object.FindObjectsOfType<EncoreSub_RecordMove>();

        [Fact]
        public void ALostTryComesBackAsAGhostAlongItsPathUntilTheMainMenu() => FreshWorld.Run(typeof(GhostTests), nameof(LostTryBody));

        static void LostTryBody()
        {
            Open();
            StartRun();
            // The first try runs to the finish short of the score need: a lost run (not enough score).
            var path = new Vector3[6];
            for (int i = 0; i < path.Length; i++)
            {
                Program.Run("frames 60");
                path[i] = EncoreMain.instance.rb.position;
            }
            Program.Run("frames 1200");
            Assert.Contains("fb_end_state=分数不足失败", log.ToString());
            Assert.Empty(Ghosts);

            StartRun();
            Program.Run("frames 5");
            var ghost = Assert.Single(Ghosts);
            Assert.Same(ghost, Records.recordEncoreArr.Single());
            // Each second of the new try, the ghost is where the ball was at that second of the lost one.
            for (int i = 0; i < path.Length; i++)
            {
                Program.Run("frames 60");
                Assert.True(Vector3.Distance(path[i], ghost.transform.position) < 0.3f, $"{i}: {path[i]} vs {ghost.transform.position}");
            }

            Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.MainMenu);
            Program.Run("frames 5");
            Assert.Empty(Ghosts);
            Assert.Empty(Records.recordEncoreArr);
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void OnlyLostRunsOfMoreThanThreeSamplesAreKept() => FreshWorld.Run(typeof(GhostTests), nameof(KeptBody));

        static void KeptBody()
        {
            Open();
            // The start point and samples at 0.5 s and 1 s: three, not kept.
            StartRun();
            LoseAfter(70);
            StartRun();
            Assert.Empty(Records.dtArr);
            // One more sample: four, kept, and the ghost for it is rented at this start.
            LoseAfter(100);
            StartRun();
            Assert.Equal(4, Assert.Single(Records.dtArr).x.Length);
            Assert.Equal(1, Records.dtArr[0].level);
            Program.Run("frames 5");
            Assert.Single(Ghosts);

            // A won run is not kept however long; the kept path's ghost comes back at the next start.
            Program.Run("frames 300");
            Game.GameProcessMgrComp.isToWin = true;
            Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameWin);
            Program.Run("frames 120");
            StartRun();
            Assert.Single(Records.dtArr);
            Assert.Equal(2, Game.SingletonMgrComp.m_playerDt.showLevel);
            Program.Run("frames 5");
            Assert.Single(Ghosts);
        }

        [Fact]
        public void AtMostSixPathsAreKeptTheOldestDropped() => FreshWorld.Run(typeof(GhostTests), nameof(SixBody));

        static void SixBody()
        {
            Open();
            StartRun();
            // Seven lost runs, each one sample longer than the one before: 4, 5, … 10 points.
            for (int n = 0; n < 7; n++)
            {
                LoseAfter(100 + 30 * n);
                StartRun();
            }
            Assert.Equal(new[] { 5, 6, 7, 8, 9, 10 }, Records.dtArr.Select(d => d.x.Length));
            Program.Run("frames 5");
            Assert.Equal(6, Ghosts.Length);
        }

        [Fact]
        public void TheGhostFollowsTheRecordedPointsInOrder() => FreshWorld.Run(typeof(GhostTests), nameof(ReplayBody));

        static void ReplayBody()
        {
            Open();
            // A zigzag path of this level, half a second between points, unlike the ball's straight run.
            var points = new[] { new Vector3(0, 0.35f, 0), new Vector3(2, 0.35f, 3), new Vector3(4, 0.35f, -3), new Vector3(6, 0.35f, 3), new Vector3(8, 0.35f, 0) };
            Records.AddRecord(1, points);
            StartRun();
            Program.Run("frames 2");
            var ghost = Assert.Single(Ghosts);
            // Each frame the ghost lies on the path, on the same leg or a later one, and it meets every point in turn.
            int leg = 0;
            var reached = new int[points.Length];
            for (int f = 1; f <= 240; f++)
            {
                Program.Run("frames 1");
                var p = ghost.transform.position;
                while (leg < points.Length - 2 && OffLeg(p, points[leg], points[leg + 1]) > 0.01f) leg++;
                Assert.True(OffLeg(p, points[leg], points[leg + 1]) < 0.01f, $"frame {f}: {p} off the path after leg {leg}");
                for (int k = 0; k < points.Length; k++)
                    if (reached[k] == 0 && Vector3.Distance(p, points[k]) < 0.01f) reached[k] = f;
            }
            Assert.All(reached.Skip(1), f => Assert.True(f > 0, string.Join(",", reached)));
            Assert.Equal(reached.Skip(1).OrderBy(f => f), reached.Skip(1));
            // Half a second (30 frames) from point to point; then it stays on the last one.
            Assert.Equal(90, reached[4] - reached[1]);
            Assert.Equal(points[^1], ghost.transform.position);
        }

        /// <summary>How far p lies from the leg a–b.</summary>
        static float OffLeg(Vector3 p, Vector3 a, Vector3 b)
        {
            var t = Mathf.Clamp01(Vector3.Dot(p - a, b - a) / (b - a).sqrMagnitude);
            return Vector3.Distance(p, a + (b - a) * t);
        }
    }
}
