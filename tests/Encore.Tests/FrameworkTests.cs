/*
 * Exercises the framework's core services under xUnit: event routing in DelegateMgr, the Game
 * manager registry, the MyFsm state machine, config tables and saved data, and two older managers.
 * Tests that await anything hand a start function to TestEnv.Run, which installs
 * EngineLoop.Context as the synchronization context and then steps EngineLoop frames until the
 * task ends, so frame delays inside handlers and state entries only advance through that loop. The
 * classes share Game's static state, which is why they sit in one xUnit collection and why
 * DelegateMgrTests saves and restores Game.isInited around each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using ETModel;
using ETModel.Common;
using UniRx.Async;
using UnityEngine;
using Xunit;

namespace Encore.Tests
{
    /// <summary>
    /// Shared setup for the test assembly: the value of UNITY_PLAYERPREFS_PATH, and the frame
    /// driver used by every test that awaits.
    /// </summary>
    static class TestEnv
    {
#pragma warning disable CA2255
        /// <summary>
        /// Module initializers run once when the assembly loads, before any test code. CA2255 is
        /// silenced because that attribute is normally meant for applications, not libraries. An
        /// existing value is kept; otherwise each process gets its own folder named by its process
        /// id, such as encore-tests-1234/playerprefs.json, so concurrent runs do not share saved
        /// keys.
        /// </summary>
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            // A FreshWorld copy of this assembly keeps the folder FreshWorld chose.
            if (Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") == null)
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), $"encore-tests-{Environment.ProcessId}", "playerprefs.json"));
        }

        // Starts the work on the loop's context, then runs frames until it is done.
        public static void Run(Func<UniTask> start, int maxFrames = 300)
        {
            // Installed before start() so that the awaits inside it capture EngineLoop.Context
            // instead of whatever context the xUnit thread had.
            SynchronizationContext.SetSynchronizationContext(EngineLoop.Context);
            var t = start();
            // Frames are stepped only while the task is pending, up to maxFrames (300 by default);
            // a task waiting five frames ends the loop after about five iterations.
            for (int i = 0; i < maxFrames && !t.IsCompleted; i++) EngineLoop.Frame();
            // A task still pending at the limit fails the test here. A completed one is unwrapped
            // by GetResult, which rethrows its exception, so a faulted start surfaces as an
            // exception from Run itself, which MyFsmTests relies on.
            Assert.True(t.IsCompleted, "task did not finish within the frame limit");
            t.GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// An empty IDelegate that the tests use both as a subscriber and as the target an event is
    /// fired at.
    /// </summary>
    class Target : IDelegate { }
    /// <summary>
    /// Empty managers. NeverAddedMgr is never passed to AddMgr in these tests, and
    /// MissingManagerIsNull depends on that.
    /// </summary>
    class TestMgr : NeeManager { }
    class NeverAddedMgr : NeeManager { }
    /// <summary>
    /// A MonoMgr, which the registry test finds as a component on Game.Instance.
    /// </summary>
    class TestMonoMgr : MonoMgr<TestMonoMgr> { }
    /// <summary>
    /// A config type with no shipped table, used to show that GetOne and GetAll throw for it.
    /// </summary>
    class NoTableConfig : IConfig { public long Id { get; set; } }

    /// <summary>
    /// Classes in the Game collection run one after another, because they all read and write Game's
    /// static registry and flags.
    /// </summary>
    [Collection("Game")]
    public class DelegateMgrTests : IDisposable
    {
        /// <summary>
        /// Read when xUnit builds the instance, before the constructor sets the flag, so Dispose
        /// can restore whatever the previous test left. xUnit makes a new instance and calls
        /// Dispose for every test.
        /// </summary>
        readonly bool wasInited = Game.isInited;
        readonly DelegateMgr mgr = new DelegateMgr();
        readonly Target a = new Target(), b = new Target(), subX = new Target(), subY = new Target();

        public DelegateMgrTests() { Game.isInited = true; }
        public void Dispose() { Game.isInited = wasInited; }

        [Fact]
        public void EventsRouteByTypeExtraKeyAndTarget()
        {
            var got = new List<string>();
            // Routing uses the payload type, the extra key and the target together. Fire(1, "hp",
            // a) reaches only the first handler, Fire(2, null, a) only the second and Fire(3,
            // "hp", b) only subY's. Fire(4L, ...) reaches none, because a long is not an int.
            mgr.Sub<int>(subX, v => got.Add("hp " + v), "hp", a);
            mgr.Sub<int>(subX, v => got.Add("plain " + v), null, a);
            mgr.Sub<int>(subY, v => got.Add("b " + v), "hp", b);
            // Actions are routed by a plain string key; "Int32_hp" is simply the key both calls
            // use here.
            mgr.SubAcion(subX, () => got.Add("action"), "Int32_hp", a);

            mgr.Fire(1, "hp", a);
            mgr.Fire(2, null, a);
            mgr.Fire(3, "hp", b);
            mgr.Fire(4L, "hp", a);
            mgr.FireAction("Int32_hp", a);
            Assert.Equal(new[] { "hp 1", "plain 2", "b 3", "action" }, got);

            // One handler per subscriber, key and target; another target is another slot.
            Assert.ThrowsAny<ArgumentException>(() => mgr.Sub<int>(subX, v => { }, "hp", a));
            Assert.ThrowsAny<ArgumentException>(() => mgr.SubAcion(subX, () => { }, "Int32_hp", a));
            // Same subscriber and key, but target b is a free slot, so this handler joins subY's.
            // The first four entries are skipped because they came from the earlier fires.
            mgr.Sub<int>(subX, v => got.Add("x on b " + v), "hp", b);
            mgr.Fire(5, "hp", b);
            Assert.Equal(new[] { "b 5", "x on b 5" }, got.Skip(4));
        }

        [Fact]
        public void FireAsyncRunsSyncHandlersAtOnceAndWaitsForEveryAsyncHandler()
        {
            bool sync = false, fast = false, slow = false;
            mgr.Sub<string>(subX, s => sync = true, null, a);
            // An async lambda selects the UniTask-returning overload. fast resumes after one yield
            // and slow after five frames, and only TestEnv.Run's frame loop lets them finish.
            mgr.Sub<string>(subY, async s => { await UniTask.Yield(); fast = true; }, null, a);
            mgr.Sub<string>(b, async s => { await UniTask.DelayFrame(5); slow = true; }, null, a);

            UniTask t = default;
            TestEnv.Run(() =>
            {
                t = mgr.FireAsync("go", null, a);
                Assert.True(sync);
                // FireAsync has already run the sync handler but returns a pending task, because
                // it waits for both async handlers. Run then steps frames until slow is done, so
                // both flags are set afterwards.
                Assert.False(t.IsCompleted);
                return t;
            });
            Assert.True(fast && slow);
        }

        [Fact]
        public void UnSubAllRemovesEverySubscriptionOfOneSubscriberOnly()
        {
            var got = new List<string>();
            mgr.Sub<int>(subX, v => got.Add("x"), "hp", a);
            mgr.Sub<float>(subX, v => got.Add("xf"), null, b);
            mgr.SubAcion(subX, () => got.Add("xa"), "Int32_hp", a);
            mgr.Sub<int>(subY, v => got.Add("y"), "hp", a);
            mgr.SubAcion(subY, () => got.Add("ya"), "Int32_hp", a);

            // Removes subX's int, float and action subscriptions across both targets. subY's two
            // remain, so only "y" and "ya" are recorded.
            mgr.UnSubAll(subX);
            mgr.Fire(1, "hp", a);
            mgr.Fire(1f, null, b);
            mgr.FireAction("Int32_hp", a);
            Assert.Equal(new[] { "y", "ya" }, got);

            // Its slots are free again, and UnSub removes a single one.
            mgr.Sub<int>(subX, v => got.Add("x again"), "hp", a);
            // UnSub is given no handler and removes subY's slot by subscriber, key and target
            // alone. That leaves only the re-added subX handler, so got holds y, ya and "x again":
            // three entries.
            mgr.UnSub<int>(subY, null, "hp", a);
            mgr.Fire(2, "hp", a);
            Assert.Equal("x again", got.Last());
            Assert.Equal(3, got.Count);
        }

        [Fact]
        public void AHandlerMayHandItsSlotToAnotherWhileTheEventIsFired()
        {
            var got = new List<string>();
            mgr.Sub<int>(subX, v =>
            {
                got.Add("x " + v);
                // Inside the running handler, subX gives up its slot and subY takes it. The first
                // Fire does not call the new handler, so got starts with x 1 and b 1, and only the
                // second Fire reaches subY.
                mgr.UnSub<int>(subX, null, "hp", a);
                mgr.Sub<int>(subY, w => got.Add("y " + w), "hp", a);
            }, "hp", a);
            mgr.Sub<int>(b, v => got.Add("b " + v), "hp", a);
            mgr.Fire(1, "hp", a);
            mgr.Fire(2, "hp", a);
            Assert.Equal(new[] { "x 1", "b 1" }, got.Take(2));
            // The test does not fix the order of the two handlers on the second Fire, so the
            // entries are sorted before comparing.
            Assert.Equal(new[] { "b 2", "y 2" }, got.Skip(2).OrderBy(s => s));
        }

        [Fact]
        public void EventsBeforeGameIsInitedAreDropped()
        {
            int calls = 0;
            mgr.Sub<int>(subX, v => calls++, null, a);
            mgr.Sub<int>(subY, async v => { calls++; await UniTask.Yield(); }, null, a);
            mgr.SubAcion(subX, () => calls++, "k", a);
            // While Game.isInited is false, Fire, FireAction and FireAsync drop the event, and
            // FireAsync returns an already completed task. The finally restores the flag for the
            // rest of the test.
            Game.isInited = false;
            try
            {
                mgr.Fire(1, null, a);
                mgr.FireAction("k", a);
                Assert.True(mgr.FireAsync(1, null, a).IsCompleted);
                Assert.Equal(0, calls);
            }
            finally { Game.isInited = true; }
            // With the flag back, one Fire calls both the sync handler and the async one. The
            // async lambda increments before its first await, so calls is 2 without a frame being
            // run; the action is not fired.
            mgr.Fire(1, null, a);
            Assert.Equal(2, calls);
        }
    }

    [Collection("Game")]
    public class GameRegistryTests
    {
        [Fact]
        public void ManagersAreRegisteredOnceAndKeyedBySimpleTypeName()
        {
            // AddMgr returns the registered instance when one exists, even when handed a new
            // object, so all four calls yield the same TestMgr. An earlier test in the collection
            // may already have added it, which does not change the result.
            var m = Game.AddMgr<TestMgr>();
            Assert.NotNull(m);
            Assert.Same(m, Game.AddMgr<TestMgr>());
            Assert.Same(m, Game.AddMgr(new TestMgr()));
            Assert.Same(m, Game.GetMgr<TestMgr>());

            var mono = Game.AddMgr<TestMonoMgr>();
            Assert.Same(mono, Game.GetMgr<TestMonoMgr>());
            Assert.Same(mono, Game.AddMgr<TestMonoMgr>());
            // The MonoMgr is a component of Game.Instance, and adding it twice still leaves a
            // single component.
            Assert.Single(Game.Instance.GetComponents<TestMonoMgr>());

            // Another TestMgr type from another namespace finds the same slot.
            Assert.Throws<InvalidCastException>(() => Game.GetMgr<Other.TestMgr>());
        }

        [Fact]
        public void MissingManagerIsNull()
        {
            Assert.Null(Game.GetMgr<NeverAddedMgr>());
            // The out form returns false and sets its argument to null, matching the plain form's
            // null.
            Assert.False(Game.GetMgr(out NeverAddedMgr m));
            Assert.Null(m);
        }
    }

    [Collection("Game")]
    public class MyFsmTests
    {
        public enum S { Any, A, B, C }
        public enum Tr { Go, Back, ToC }

        readonly List<string> log = new List<string>();
        /// <summary>
        /// The machine starts in A, the second argument, without running A's activation, so the log
        /// stays empty until a trigger succeeds.
        /// </summary>
        readonly MyFsm<S, Tr> fsm = new MyFsm<S, Tr>(S.Any, S.A);
        /// <summary>
        /// Thread id recorded by C's activation. It is compared with the test thread to show the
        /// activation resumes through the loop context.
        /// </summary>
        int activateThread;

        public MyFsmTests()
        {
            fsm.Configure(S.A).Permit(Tr.Go, S.B).OnActivate(() => log.Add("act A"));
            fsm.Configure(S.B).Permit(Tr.Back, S.A).OnExit(() => log.Add("exit B")).OnActivate(() => log.Add("act B"));
            // No Permit leads to C. Any(Tr.ToC) lets ToC reach it from every state, first awaiting
            // EnterC (two frames) and then running the activation.
            fsm.Configure(S.C).Any(Tr.ToC).OnEntryAsync(EnterC).OnActivate(() => { activateThread = Environment.CurrentManagedThreadId; log.Add("act C"); });
        }

        async UniTask EnterC()
        {
            await UniTask.DelayFrame(2);
            log.Add("enter C");
        }

        [Fact]
        public void RefusedTriggerLeavesTheState()
        {
            // Back is not permitted from A, and ToC is an Any trigger that TryFire and
            // TryFireAsync do not follow. All three calls leave the machine in A with no actions
            // run.
            TestEnv.Run(() => fsm.TryFireAsync(Tr.Back));
            Assert.False(fsm.TryFire(Tr.ToC));
            TestEnv.Run(() => fsm.TryFireAsync(Tr.ToC));
            Assert.Equal(S.A, fsm.State);
            Assert.Empty(log);

            // Going from A to B runs only B's activation, since A has no exit action and B has no
            // entry action.
            TestEnv.Run(() => fsm.TryFireAsync(Tr.Go));
            Assert.Equal(S.B, fsm.State);
            Assert.Equal(new[] { "act B" }, log);
        }

        [Fact]
        public void AnyTriggerFiresFromEveryStateAndWaitsForEntryThenActivation()
        {
            // FireAnyAsync with a plain trigger acts like a normal fire: Go takes A to B.
            TestEnv.Run(() => fsm.FireAnyAsync(Tr.Go));
            Assert.Equal(S.B, fsm.State);

            UniTask t = default;
            // The task is still pending right after the call because EnterC waits two frames.
            TestEnv.Run(() => { t = fsm.FireAnyAsync(Tr.ToC); Assert.False(t.IsCompleted); return t; });
            Assert.Equal(S.C, fsm.State);
            // The machine jumps to the any state, so B's exit actions do not run.
            Assert.Equal(new[] { "act B", "enter C", "act C" }, log);
            // The activation ran on the test thread, carried there by the context that Run
            // installed.
            Assert.Equal(Environment.CurrentManagedThreadId, activateThread);

            // Firing into the current state enters it again.
            TestEnv.Run(() => fsm.FireAnyAsync(Tr.ToC));
            Assert.Equal(new[] { "enter C", "act C" }, log.Skip(3));
            // One fired while another is still entering waits for it, then fires from the any state again.
            TestEnv.Run(() => UniTask.WhenAll(fsm.FireAnyAsync(Tr.ToC), fsm.FireAnyAsync(Tr.ToC)));
            // Skip(5) drops act B and the first two enter/act entries. That leaves the four
            // entries from the two concurrent fires, in order.
            Assert.Equal(new[] { "enter C", "act C", "enter C", "act C" }, log.Skip(5));

            // Only AddAnyTo triggers leave through the any state; others fire as usual.
            Assert.ThrowsAny<InvalidOperationException>(() => TestEnv.Run(() => fsm.FireAnyAsync(Tr.Go)));
            Assert.Equal(S.C, fsm.State);
            // ToC already leads through the any state to C, so adding it as an any trigger toward
            // B is refused.
            Assert.Throws<ArgumentException>(() => fsm.AddAnyTo(S.B, Tr.ToC));
        }
    }

    [Collection("Game")]
    public class ConfigAndSaverTests
    {
        /// <summary>
        /// Each test instance adds ConfigMgr through the registry, which returns the existing
        /// manager after the first time; SaverMgr is built directly.
        /// </summary>
        readonly ConfigMgr config = Game.AddMgr<ConfigMgr>();
        readonly SaverMgr saver = new SaverMgr();

        /// <summary>
        /// Reads the table file copied next to the test binaries,
        /// Resources/_Configs/&lt;table&gt;.json, and returns its configs array. This way the
        /// expectations follow the shipped data instead of fixed numbers.
        /// </summary>
        static JsonArray Rows(string table) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "_Configs", table + ".json")))["configs"].AsArray();

        [Fact]
        public void ConfigLookupsReadTheShippedTables()
        {
            var p = Rows("PlayerData")[0];
            // GetOne gives the first row of the table.
            var player = config.GetOne<PlayerData>();
            Assert.Equal(((int)p["currentLevel"], (bool)p["isAudioOn"]), (player.currentLevel, player.isAudioOn));

            var rows = Rows("CompositeConfig");
            // GetAll keeps the file's row order, checked here on id, need and supply.
            Assert.Equal(rows.Select(r => ((long)r["id"], (int)r["need"], (int)r["supply"])),
                config.GetAll<CompositeConfig>().Select(c => (c.Id, c.need, c.supply)));
            var last = rows.Last();
            Assert.Equal((int)last["tier"], config.Get<CompositeConfig>((int)last["id"]).tier);

            // Ids are looked up, not positions; a missing id gives null.
            var strings = Rows("StringLocalizationConfig");
            var row = strings.Last();
            Assert.Equal((string)row["en"], config.Get<StringLocalizationConfig>((int)row["id"]).en);
            // One above the largest id cannot be in the table, so every lookup form misses: Get
            // gives null, both TryGet forms return false, and the out value is null.
            int missing = strings.Max(r => (int)r["id"]) + 1;
            Assert.Null(config.Get<StringLocalizationConfig>(missing));
            Assert.False(config.TryGet(typeof(StringLocalizationConfig), missing, out _));
            Assert.False(config.TryGet<StringLocalizationConfig>(missing, out var none));
            Assert.Null(none);

            // A config type without a table throws from GetOne and GetAll instead of giving null
            // or an empty set.
            Assert.ThrowsAny<Exception>(() => config.GetOne<NoTableConfig>());
            Assert.ThrowsAny<Exception>(() => config.GetAll<NoTableConfig>());
        }

        [Fact]
        public void SaveAndLoadWithAndWithoutEncoding()
        {
            // A fresh key for each run keeps rows saved by earlier runs from being read back.
            var key = "t2_" + Guid.NewGuid().ToString("N");
            saver.Save(new PlayerData { currentLevel = 7, isAudioOn = false }, key + "enc", true);
            saver.Save(new PlayerData { currentLevel = 9, rndLevel = 3 }, key + "plain");

            // The stored PlayerPrefs key is the type's full name, an underscore, then the extra
            // key. With encoding on, the stored text does not contain the field name currentLevel.
            var stored = PlayerPrefs.GetString(typeof(PlayerData) + "_" + key + "enc");
            Assert.DoesNotContain("currentLevel", stored);

            var enc = saver.Load<PlayerData>(key + "enc", true);
            Assert.Equal((7, false), (enc.currentLevel, enc.isAudioOn));
            Assert.Equal(7, saver.LoadData<PlayerData>(key + "enc", true).currentLevel);
            var plain = saver.LoadData<PlayerData>(key + "plain");
            Assert.Equal((9, 3), (plain.currentLevel, plain.rndLevel));

            // Loading with the opposite encoding setting from the one used to save throws, in both
            // directions.
            Assert.ThrowsAny<Exception>(() => saver.Load<PlayerData>(key + "enc"));
            Assert.ThrowsAny<Exception>(() => saver.Load<PlayerData>(key + "plain", true));

            // Each extra key is its own slot; a missing one gives a fresh T.
            Assert.Equal(1, saver.Load<PlayerData>(key + "none").currentLevel);
        }

        [Fact]
        public void LoadDataOfMissingKeyClonesTheConfigDefault()
        {
            var key = "t2_" + Guid.NewGuid().ToString("N");
            // LoadData of an unsaved key returns a copy of the config table's PlayerData row: a
            // different object with the same ToString output.
            var def = config.GetOne<PlayerData>();
            var first = saver.LoadData<PlayerData>(key);
            Assert.NotSame(def, first);
            Assert.Equal(def.ToString(), first.ToString());

            // Changing the copy leaves the config row at 1, and a second LoadData of the same
            // unsaved key gives 1 again, so the copy shares nothing with the row.
            first.currentLevel = 42;
            Assert.Equal(1, config.GetOne<PlayerData>().currentLevel);
            Assert.Equal(1, saver.LoadData<PlayerData>(key).currentLevel);
        }
    }

    [Collection("Game")]
    public class OlderManagersTests
    {
        [Fact]
        public void AnalyserRaisesOnInitAndReportsOnceSwitchedOn()
        {
            // AddMgr may return an AnalyserMgr that an earlier test already made; the handlers are
            // added fresh here.
            var ana = Game.AddMgr<AnalyserMgr>();
            var got = new List<string>();
            ana.onInit += () => got.Add("init");
            ana.onLogAppEvent += (e, v, p) => got.Add(e);
            // Before isInited is set nothing is reported. After it is set, onInit is raised ahead
            // of the LevelStart report, giving init then LevelStart.
            ana.LogAppEvent("before");
            ana.isInited = true;
            ana.LogAppEvent(AnalyserMgr.Event.LevelStart);
            Assert.Equal(new[] { "init", AnalyserMgr.Event.LevelStart }, got);
        }

        /// <summary>
        /// The body is handed to FreshWorld.Run by type and method name rather than called
        /// directly.
        /// </summary>
        [Fact] public void ProcessMgrTellsTheNextGameThatTheLastWasWon() => FreshWorld.Run(typeof(OlderManagersTests), nameof(WinBody));
        static void WinBody()
        {
            Console.SetOut(new StringWriter());
            // CommonMgr gets a PlayerData before ProcessMgr is added and its triggers are fired.
            Game.AddMgr<CommonMgr>().m_playerDt = new PlayerData();
            var p = Game.AddMgr<ProcessMgr>();
            var wins = new List<bool>();
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(new Target(), e => wins.Add(e.lastIsWin));
            // The first GameStart reports lastIsWin false. After isToWin and GameWin, the next
            // GameStart reports true, giving false then true.
            TestEnv.Run(async () =>
            {
                await p.TryFire(ProcessMgr.Trigger.MainMenu);
                await p.TryFire(ProcessMgr.Trigger.GameStart);
                p.isToWin = true;
                await p.TryFire(ProcessMgr.Trigger.GameWin);
                await p.TryFire(ProcessMgr.Trigger.GameStart);
            });
            Assert.Equal(new[] { false, true }, wins);
        }
    }
}

namespace Encore.Tests.Other
{
    /// <summary>
    /// Shares the simple name TestMgr with Encore.Tests.TestMgr; the registry test uses this to
    /// show lookup by simple name.
    /// </summary>
    class TestMgr : ETModel.NeeManager { }
}
