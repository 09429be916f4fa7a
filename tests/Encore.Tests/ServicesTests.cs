/*
 * Boots the game in a fresh world for each test, drives it with console commands (click, frames,
 * rate, pause, resume), and checks the settings, remove-ads purchase, ad gating, analytics, rate
 * prompt, language, remote settings and pause flows. Each [Fact] passes the name of a static body
 * to FreshWorld.Run through World, and every body begins with Boot. Boot redirects the console,
 * optionally writes remote settings, starts the program and waits in the main menu. The tests then
 * read the records kept by IronSource.Agent, NativeToolkit, FB, StoreStandIn and
 * MMVibrationManager, along with the Game singletons and PlayerPrefs. The paid remove-ads test
 * runs two worlds over one data folder, so the second boot reads what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ETModel;
using ETModel.Common;
using ETModel.Encore;
using Example;
using Facebook.Unity;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using State = ETModel.Encore.GameProcessMgrComp.EGameState;

namespace Encore.Tests
{
    /// <summary>Issue 8: settings, remove ads, ads, analytics, rate-my-app, languages, remote settings, pause.</summary>
    public class ServicesTests
    {
        /// <summary>
        /// Every Click path is relative to this prefix, so Click("Settings") presses
        /// "UI/Dynamic/UI_Process/Settings".
        /// </summary>
        const string Process = "UI/Dynamic/UI_Process/";

        /// <summary>
        /// Returns the captured console so a test can search the start-up log. The remote settings
        /// JSON is written before Program.Start so that start-up reads it. The assertion fails the
        /// test if 400 frames are not enough to reach the main menu.
        /// </summary>
        static StringWriter Boot(string remoteSettings = null)
        {
            var log = new StringWriter();
            // The console is redirected before Program.Start, so messages printed during start-up
            // are captured, such as the "New Data" line that NextStartAfterPurchaseBody looks for.
            Console.SetOut(log);
            if (remoteSettings != null) File.WriteAllText(Environment.GetEnvironmentVariable("UNITY_REMOTESETTINGS_PATH"), remoteSettings);
            Program.Start();
            Frames(400);
            Assert.Equal(State.MainMenu, Game.GameProcessMgrComp.fsmState);
            return log;
        }

        /// <summary>
        /// These properties query again on every access, so each read returns the current object
        /// rather than a value cached at boot.
        /// </summary>
        static UISub_ProcessPanel Panel => UnityEngine.Object.FindObjectOfType<UISub_ProcessPanel>();
        static PlayerData Player => Game.SingletonMgrComp.m_playerDt;
        static SDK_IronSourceMgrComp Ads => Game.GetMgr<SDK_IronSourceMgrComp>();
        static SDK_RateMyAppMgrComp Rate => Game.GetMgr<SDK_RateMyAppMgrComp>();
        /// <summary>
        /// Counts only exact matches, so a call recorded with arguments, such as "loadBanner BANNER
        /// BOTTOM", is not counted by its bare name.
        /// </summary>
        static int Count(string call) => IronSource.Agent.Calls.Count(c => c == call);
        static void World(string body, string data = null) => FreshWorld.Run(typeof(ServicesTests), body, data);
        static void Click(string path) => Program.Run("click " + Process + path);
        static void Frames(int n) => Program.Run("frames " + n);

        /// <summary>
        /// Steps EngineLoop.Frame directly and stops as soon as the state is reached. If the limit
        /// of 3000 frames runs out first, the assertion fails.
        /// </summary>
        static void RunUntil(State state, int limit = 3000)
        {
            for (int i = 0; i < limit && Game.GameProcessMgrComp.fsmState != state; i++) EngineLoop.Frame();
            Assert.Equal(state, Game.GameProcessMgrComp.fsmState);
        }

        /// <summary>
        /// Reads a non-public instance field by reflection. A wrong field name makes GetField
        /// return null, and GetValue then throws.
        /// </summary>
        static object Private(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void SettingsTogglesFlipTheSavedFlagsAndSilenceSoundAndHaptics() => World(nameof(SettingsBody));

        static void SettingsBody()
        {
            // This sound must play while audio is on, which proves that the later failure to play
            // comes from the toggle.
            Boot();
            var audio = Game.GetMgr<EncoreAudioMgrComp>();
            Assert.True(audio.TryPlay("fx_win"));
            // Clearing the list first means only the haptic from the Settings click is compared on
            // the next lines.
            MMVibrationManager.Haptics.Clear();

            Click("Settings");
            Assert.True(Panel.audioBtn.transform.parent.gameObject.activeSelf && Panel.shakeBtn.transform.parent.gameObject.activeSelf);
            Assert.Equal(new[] { HapticTypes.Selection }, MMVibrationManager.Haptics);
            Frames(20);
            Click("AudioGroup/Audio");
            Frames(20);
            Click("ShakeGroup/Shake");

            // The flags are checked in memory here, then on the button sprites, then in the saved
            // PlayerData. The toggles are therefore saved at once, without a pause.
            Assert.False(Player.isAudioOn || Player.isShakeOn2);
            Assert.Equal("audioOff", Panel.audioBtn.image.sprite.name);
            Assert.Equal("shakeOff", Panel.shakeBtn.image.sprite.name);
            var saved = Game.SaveComponent.LoadData<PlayerData>();
            Assert.False(saved.isAudioOn || saved.isShakeOn2);

            // Sound off: nothing plays. Vibration off: no haptic reaches the device.
            Assert.True(audio.TryGetAudioSource("fx_lose_1", out var source));
            Assert.False(audio.TryPlay("fx_lose_1"));
            Assert.False(source.isPlaying);
            MMVibrationManager.Haptics.Clear();
            Frames(20);
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Success);
            Assert.Empty(MMVibrationManager.Haptics);

            // Turning audio back on swaps the sprite back; vibration stays off.
            Click("AudioGroup/Audio");
            Assert.Equal("audioOn", Panel.audioBtn.image.sprite.name);
        }

        [Fact]
        public void RemoveAdsUnpaidFailsWithTheLocalisedAlertAndACancelShowsNone() => World(nameof(RemoveAdsUnpaidBody));

        static void RemoveAdsUnpaidBody()
        {
            Boot();
            Click("RemoveAds");
            // No alert appears after 10 frames, so the failure is only reported later in the
            // purchase flow.
            Frames(10);
            Assert.Empty(NativeToolkit.Alerts);
            Frames(20);
            // The store records the product id, and the button stays enabled so the player can try
            // again.
            Assert.Equal(new[] { "remove_ads" }, StoreStandIn.Purchases);
            Assert.Equal(new[] { "Oy!: Purchase failed. Please try again later." }, NativeToolkit.Alerts);
            Assert.False(Player.isRemoveAds);
            Assert.True(Panel.removeAdsBtn.enabled);

            // The player cancelling the store's dialog gets no alert.
            StoreStandIn.FailureReason = PurchaseFailureReason.UserCancelled;
            Click("RemoveAds");
            Frames(30);
            Assert.Single(NativeToolkit.Alerts);
        }

        [Fact]
        public void RemoveAdsPaidSavesTheFlagAndTheNextStartStillReadsThePlayerData()
        {
            // Both worlds share this folder, so the second world loads what the first saved. The
            // folder is removed after both have run.
            var data = ExampleRunner.NewDataFolder();
            World(nameof(RemoveAdsPaidBody), data);
            World(nameof(NextStartAfterPurchaseBody), data);
            Directory.Delete(data, true);
        }

        static void RemoveAdsPaidBody()
        {
            Boot();
            // The level is set before the purchase so it is saved with the remove-ads flag; the
            // next start expects level 3.
            Player.currentLevel = 3;
            StoreStandIn.PaysForTest = true;
            Click("RemoveAds");
            Frames(30);
            Assert.True(Player.isRemoveAds);
            Assert.False(Panel.removeAdsBtn.enabled);
            Assert.Equal(new[] { "Oy!: Thank you for your support!" }, NativeToolkit.Alerts);
            Assert.False(IronSource.Agent.BannerShown);
            // No more interstitials once ads are removed.
            Ads.longCD[0] = 1000;
            Game.SingletonMgrComp.levelPassed = 1;
            Ads.Interstital_Show();
            Assert.Equal(0, Count("showInterstitial"));
        }

        static void NextStartAfterPurchaseBody()
        {
            var log = Boot();
            // The absence of this log line shows that the second boot loaded the saved PlayerData
            // instead of creating new data.
            Assert.DoesNotContain("New Data  ETModel.Common.PlayerData", log.ToString());
            Assert.True(Player.isRemoveAds);
            Assert.Equal(3, Player.currentLevel);
            Assert.False(Panel.removeAdsBtn.enabled);
        }

        [Fact]
        public void AdsLoadAtStartAndAnInterstitialShowsWhenARunStarts() => World(nameof(AdsBody));

        static void AdsBody()
        {
            Boot();
            var calls = IronSource.Agent.Calls;
            // Only the first call starting with "init" is checked, and it must carry the app key
            // exactly as written.
            Assert.Equal("init YOUR_IRONSOURCE_APP_KEY", calls.First(c => c.StartsWith("init")));
            Assert.Contains("loadInterstitial", calls);
            Assert.Contains("loadBanner BANNER BOTTOM", calls);

            // A player at level 3 with a level passed, once the interstitial's long cooldown (60 s) has run.
            Player.currentLevel = 3;
            Game.SingletonMgrComp.levelPassed = 1;
            Frames(900);
            Click("SlideImg");
            Frames(15);
            Assert.Equal(1, Count("showInterstitial"));
            // The show restarted the cooldown at zero, and the 15 frames since then have added
            // less than a second.
            Assert.True(Ads.longCD[0] < 1);
        }

        [Fact]
        public void InterstitialGatesOnRemoveAdsLevelTriesAndItsLongCooldown() => World(nameof(InterstitialGatesBody));

        /// <summary>
        /// Each of the first four calls breaks exactly one gate while the others hold, so no show
        /// at all proves that each gate blocks on its own.
        /// </summary>
        static void InterstitialGatesBody()
        {
            Boot();
            var single = Game.SingletonMgrComp;
            Player.currentLevel = 3;
            single.levelPassed = 0;
            single.levelTried = 2;
            // A cooldown of 60 is already enough, as the successful call below shows, so the first
            // calls are blocked only by their other gates.
            Ads.longCD[0] = 60;
            Ads.Interstital_Show(); // no level passed and fewer than three tries
            // Three tries with no level passed satisfy the first gate in place of a passed level.
            single.levelTried = 3;
            Player.currentLevel = 2;
            Ads.Interstital_Show(); // below level 3
            Player.currentLevel = 3;
            Player.isRemoveAds = true;
            Ads.Interstital_Show(); // ads removed
            Player.isRemoveAds = false;
            // 59.5 is blocked and 60 shows, which places the interstitial's threshold at 60 when
            // no remote setting is given.
            Ads.longCD[0] = 59.5f;
            Ads.Interstital_Show(); // cooldown not over
            Assert.Equal(0, Count("showInterstitial"));

            Ads.longCD[0] = 60;
            Ads.Interstital_Show();
            Assert.Equal(1, Count("showInterstitial"));
            // A successful show resets the long cooldown to exactly zero.
            Assert.Equal(0, Ads.longCD[0]);

            // Not ready after the show: a show past the cooldown asks for a load instead, at most once in 5 s.
            Frames(1);
            Ads.longCD[0] = 60;
            // Loads are counted from here on, so the assertion sees only what the two calls below
            // add: one load, because the second falls inside the 5 s limit.
            int loads = Count("loadInterstitial");
            Ads.Interstital_Show();
            Ads.Interstital_Show();
            Assert.Equal(loads + 1, Count("loadInterstitial"));
            Assert.Equal(1, Count("showInterstitial"));
        }

        [Fact]
        public void BannerGatesAndCooldownsTickAtHalfSpeedInPlay() => World(nameof(BannerBody));

        static void BannerBody()
        {
            Boot();
            var single = Game.SingletonMgrComp;
            // Resetting the short cooldown to 5 before each frame keeps it from blocking, which
            // isolates the gate under test.
            void Frame() { Ads.shortCD[1] = 5; Frames(1); }

            Player.currentLevel = 3;
            Ads.longCD[1] = 16;
            Frame(); // no level tried yet
            single.levelTried = 1;
            Player.currentLevel = 2;
            Frame(); // below level 3
            Player.currentLevel = 3;
            Player.isRemoveAds = true;
            Frame(); // ads removed
            Player.isRemoveAds = false;
            Ads.longCD[1] = 15.9f;
            Ads.shortCD[1] = 5;
            // A long cooldown of 15.92 is still below bannerCD 16, so the banner stays hidden. One
            // frame outside play adds about 0.017 s to it.
            Frames(1); // ticks to 15.92, below bannerCD 16 (the key's fallback)
            Assert.Equal(0, Count("displayBanner"));
            Ads.longCD[1] = 16;
            Ads.shortCD[1] = 4.9f;
            Frames(1); // 4.92: the short cooldown holds
            Assert.Equal(0, Count("displayBanner"));
            Ads.shortCD[1] = 4.99f;
            Frames(1);
            Assert.Equal(1, Count("displayBanner"));
            // Displaying the banner resets both of its cooldowns to zero.
            Assert.Equal((0f, 0f), (Ads.longCD[1], Ads.shortCD[1]));

            // Outside play the long cooldowns tick with time, in play at half speed; the short ones always with time.
            float l0 = Ads.longCD[0], s0 = Ads.shortCD[0];
            Frames(60);
            // 60 frames outside play add 1 s, so each frame counts 1/60 s.
            Assert.Equal(1f, Ads.longCD[0] - l0, 2);
            Click("SlideImg");
            RunUntil(State.NewGaming);
            Frames(5);
            l0 = Ads.longCD[0]; s0 = Ads.shortCD[0];
            Frames(60);
            // The same 60 frames during play add only 0.5 s to the long cooldown, while the short
            // cooldown still gains a full second.
            Assert.Equal(0.5f, Ads.longCD[0] - l0, 2);
            Assert.Equal(1f, Ads.shortCD[0] - s0, 2);

            // A settled end hides the banner and lets it back after 30% of its cooldown.
            RunUntil(State.GameEnd);
            // The end of the run sets the banner's long cooldown to 16 × 0.7 = 11.2, so 4.8 s (30%
            // of 16) remain before it reaches 16 again.
            Assert.Equal(16 * 0.7f, Ads.longCD[1], 1);
            Assert.False(IronSource.Agent.BannerShown);
        }

        [Fact]
        public void AnalyticsInitialisesFacebookAndLogsTheLevelStartAndEnd() => World(nameof(AnalyticsBody));

        static void AnalyticsBody()
        {
            var log = Boot();
            Assert.True(FB.IsInitialized && Game.GetMgr<SDK_FaceBookComponent>().isInited);
            // The app is activated exactly once, at start-up.
            Assert.Equal(1, FB.ActivateAppCount);

            Click("SlideImg");
            RunUntil(State.GameEnd);
            // These frames after GameEnd give the level-end event time to be logged before the
            // list is read.
            Frames(300);
            var events = FB.LoggedEvents.Select(e => e.logEvent).ToList();
            Assert.Equal(new[] { "fb_mobile_level_start", "fb_mobile_level_end" }, events);
            var start = FB.LoggedEvents[0].parameters;
            Assert.Equal(1, start["fb_lvl_level"]);
            var end = FB.LoggedEvents[1].parameters;
            // The expected end state is the string for a win or for a loss, chosen by isToWin;
            // only one of the two is possible in a given run.
            Assert.Equal(Game.GameProcessMgrComp.isToWin ? "胜利" : "分数不足失败", end["fb_end_state"]);
            Assert.Equal(1, end["fb_level_tried_totally"]);
            // The console shows each event as "[FB] name {key=value, ...}", captured by Boot.
            Assert.Contains("[FB] fb_mobile_level_start {fb_lvl_level=1, fb_lvl_showlevel=1}", log.ToString());

            // A component that awakes with the SDK already initialized logs too.
            var again = new GameObject("FB").AddComponent<SDK_FaceBookComponent>();
            again.LogAppEvent("again");
            Assert.Equal("again", FB.LoggedEvents.Last().logEvent);
        }

        [Fact]
        public void AudienceNetworkShowsRestartTheCooldownAndGrantTheRewardOfTheShow() => World(nameof(AudienceNetworkBody));

        static void AudienceNetworkBody()
        {
            Boot();
            var an = new GameObject("AN").AddComponent<SDK_AudienceNetworkMgrComp>();
            // The non-public OnConfigDown handler is invoked by reflection with the ConfigMgr. The
            // 40 frames that follow run the component before its cooldowns and gates are set.
            an.GetType().GetMethod("OnConfigDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(an, new object[] { Game.GetMgr<ConfigMgr>() });
            Frames(40);
            Player.currentLevel = 3;
            Game.SingletonMgrComp.levelPassed = 1;
            an.longCD[0] = 60;
            an.Interstital_Show();
            // Like the IronSource manager, a show here resets the interstitial cooldown to zero.
            Assert.Equal(0, an.longCD[0]);

            int loaded = 0, shown = 0;
            an.shortCD[2] = 5;
            an.Rewared_Load(false, () => loaded++);
            Frames(2);
            an.Reward_Show(() => shown++);
            Frames(2);
            // Only the callback passed to Reward_Show runs; the one passed to the load is never
            // called.
            Assert.Equal((0, 1), (loaded, shown));
        }

        [Fact]
        public void RateMyAppPromptsAfterAWinAtLevelFourAndRatedThanks() => World(nameof(RateBody));

        static void RateBody()
        {
            var log = Boot();
            // A player at level 4 with two levels passed this session wins the level (its need met at once).
            Player.currentLevel = 4;
            Game.SingletonMgrComp.levelPassed = 2;
            // A score need of 1 makes the run a win as soon as it starts to score, so the test
            // reliably ends in a win.
            Game.GetMgr<LevelFragMgrComp>().levelCfg.scoreNeed = 1;
            Click("SlideImg");
            RunUntil(State.GameEnd);
            Frames(300);
            Assert.True(Game.GameProcessMgrComp.isToWin);
            Assert.Equal(new[] { "Enjoying the game?: If you enjoy playing, please take a moment to rate the game. Thanks for your support!" },
                NativeToolkit.RateRequests);
            // The log lists the prompt's three answers in order.
            Assert.Contains("[Rate now | Later | No, thanks]", log.ToString());

            // Answer 2 is stored as rated = 2 and logged to FB as type "2". The thank-you alert
            // appears only after further frames.
            Program.Run("rate 2");
            Assert.Equal(2, Rate.dt.rated);
            Assert.Contains(FB.LoggedEvents, e => e.logEvent == "fb_mobile_click_rat_my_app" && (string)e.parameters["fb_rate_my_app_type"] == "2");
            Assert.DoesNotContain("Oy!: Thank you for your support!", NativeToolkit.Alerts);
            Frames(31);
            Assert.Contains("Oy!: Thank you for your support!", NativeToolkit.Alerts);

            // Rated: never again.
            Rate.TryRateMyApp(new AllDelegate.GameEndUIPop { currentLevel = 9, isWin = true });
            Assert.Single(NativeToolkit.RateRequests);
        }

        [Fact]
        public void RatePromptRulesForFirstTimeLaterAndNever() => World(nameof(RateRulesBody));

        static void RateRulesBody()
        {
            Boot();
            var single = Game.SingletonMgrComp;
            // Fires the same game-end event the game raises, so the rate manager's handler decides
            // whether to prompt.
            void Win(int level) => Game.delegateMgr.Fire(new AllDelegate.GameEndUIPop { currentLevel = level, isWin = true });

            single.levelPassed = 2;
            Win(3); // first time: below the target level 4
            // A loss never prompts, even at level 5 with enough levels passed.
            Game.delegateMgr.Fire(new AllDelegate.GameEndUIPop { currentLevel = 5, isWin = false });
            single.levelPassed = 1;
            Win(4); // fewer than two levels passed
            Assert.Empty(NativeToolkit.RateRequests);
            single.levelPassed = 2;
            Win(4);
            Assert.Single(NativeToolkit.RateRequests);

            // Later: put off four levels from the player's level, saved at once.
            Player.currentLevel = 5;
            Program.Run("rate 1");
            Assert.Equal((1, 9), (Rate.dt.rated, Rate.dt.targetLevel));
            var saved = Game.SaveComponent.Load<SDK_RateMyAppMgrComp.Date>();
            Assert.Equal((1, 9), (saved.rated, saved.targetLevel));
            // Level 8 is below the target of 9; level 9 meets it and prompts a second time.
            Win(8);
            Assert.Single(NativeToolkit.RateRequests);
            Win(9);
            Assert.Equal(2, NativeToolkit.RateRequests.Count);

            // Never: no prompt after it; the answer is saved at the next pause.
            Program.Run("rate 0");
            Assert.Equal(0, Rate.dt.rated);
            // The "never" answer changes only the in-memory data; the saved copy still reads 1
            // until the pause below.
            Assert.Equal(1, Game.SaveComponent.Load<SDK_RateMyAppMgrComp.Date>().rated);
            Win(20);
            Assert.Equal(2, NativeToolkit.RateRequests.Count);
            Program.Run("pause");
            Assert.Equal(0, Game.SaveComponent.Load<SDK_RateMyAppMgrComp.Date>().rated);
        }

        [Fact]
        public void ChineseSystemLanguageShowsChineseTexts() => World(nameof(ChineseBody));

        static void ChineseBody()
        {
            // The language is set before Boot because it is read at start-up. The finally block
            // clears it so later tests in the process are not affected.
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "ChineseSimplified");
            try
            {
                // A saved player at level 17, where the start piece shows its hints.
                PlayerPrefs.SetString("ETModel.Common.PlayerData", "{\"currentLevel\":17,\"showLevel\":17,\"maxLevel\":17,\"isAudioOn\":true,\"isShakeOn2\":true}");
                Boot();
                // The system value "ChineseSimplified" selects SystemLanguage.Chinese.
                Assert.Equal(SystemLanguage.Chinese, Game.localizationComponent.currentLang);
                Assert.Equal("安可", Panel.title_Text.text);
                Assert.Equal("第 17 关", Panel.mid_Text.text);
                Assert.Equal("拖动开始", Panel.slideText.text);
                // Of all the UI_Percent objects, exactly one must have a level text, and that one
                // is checked.
                var banner = UnityEngine.Object.FindObjectsOfType<UI_Percent>().Single(p => p.levelText);
                Assert.Equal("第 17 关", banner.levelText.text);
                Assert.StartsWith("目标 0/", banner.targerScore.text);
                var hints = UnityEngine.Object.FindObjectOfType<Env_StartPCube>();
                Assert.Equal(new[] { "收集", "推动", "别碰", "狂热" }, new[] { hints.collectTt.text, hints.pushTt.text, hints.dontTouchTt.text, hints.feverTt.text });
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            }
        }

        [Fact]
        public void LanguagesOtherThanChineseFallBackToEnglishOnlyChangesAreAnnouncedAndMissingKeysReadNotFound() =>
            World(nameof(LanguageChoiceBody));

        static void LanguageChoiceBody()
        {
            Boot();
            var local = Game.localizationComponent;
            int changes = 0;
            local.onChangeLanguage += () => changes++;
            // The switch to Chinese happens after subscribing, so the count includes it.
            local.ChangeLanguage(SystemLanguage.Chinese);
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Japanese");
            try
            {
                local.SetDefualtLanguage();
                // Japanese is not Chinese, so the default becomes English, and key 5 reads in
                // English at once.
                Assert.Equal((SystemLanguage.English, "GAME OVER"), (local.currentLang, local.GetByKey(5)));
                local.SetDefualtLanguage();
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            }
            // Chinese → English; the second English is no change.
            Assert.Equal(2, changes);
            Assert.Equal("LEVEL {0}", local.GetByKey("levelFormat"));
            // Both an unknown number and an unknown name read "Not found".
            Assert.Equal("Not found", local.GetByKey(15));
            Assert.Equal("Not found", local.GetByKey("nope"));
        }

        [Fact]
        public void RemoteSettingsReachTheCoinMultiplierAndTheAdCooldowns() => World(nameof(RemoteBody));

        static void RemoteBody()
        {
            // The JSON keys are given exactly as the game reads them, including "scoceMult", which
            // is checked through a private field of BlockMainMgr.
            Boot("{\"scoceMult\":40,\"bannerCD\":5,\"interstitialCD\":10}");
            Assert.Equal(40, Private(Game.GetMgr<BlockMainMgr>(), "scoceMult"));

            // Cooldowns: an interstitial after 10 s, a banner after 5 s.
            Player.currentLevel = 3;
            Game.SingletonMgrComp.levelPassed = 1;
            Game.SingletonMgrComp.levelTried = 1;
            // A long cooldown of 10 matches the remote interstitialCD of 10; without the remote
            // value, 59.5 was still blocked.
            Ads.longCD[0] = 10;
            Ads.Interstital_Show();
            Assert.Equal(1, Count("showInterstitial"));
            // The remote bannerCD of 5 replaces the fallback of 16, so a long cooldown of 5 now
            // lets the banner display.
            Ads.longCD[1] = 5;
            Ads.shortCD[1] = 5;
            Frames(1);
            Assert.Equal(1, Count("displayBanner"));
        }

        [Fact]
        public void PauseReachesEverySubscriberAndResumeResetsTheTimeBeforePause() => World(nameof(PauseBody));

        static void PauseBody()
        {
            Boot();
            // 3300 frames at 60 per second is 55 s, and the comment counts the frames run during
            // Boot as well.
            Frames(3300); // 61 s: more than 30 frame-rate samples, a minute before pause
            Program.Run("pause");
            var single = Game.SingletonMgrComp;
            Assert.Equal(1, single.pauseTimes);
            var summary = FB.LoggedEvents.Single(e => e.logEvent == "fb_mobile_player_prefer").parameters;
            // The summary is logged before this pause is counted (its handler subscribed first), and after the focus
            // loss that comes first has restarted the time before pause.
            Assert.Equal((0, 0, -1), ((int)summary["fb_pause_times"], (int)summary["fb_total_time_before_pause_section"], (int)summary["fb_rated"]));
            // The pause saves the frame rate and empties the sample list.
            Assert.Equal(60, PlayerPrefs.GetInt("Fps"));
            Assert.Empty(UISub_Fps.instance.fpsList);
            // The pause also saves the rate data, which is how the "never" answer in RateRulesBody
            // reaches storage.
            Assert.True(PlayerPrefs.HasKey(typeof(SDK_RateMyAppMgrComp.Date).ToString()));
            // The IronSource agent is told of the pause, and that is its last recorded call.
            Assert.Equal("onApplicationPause True", IronSource.Agent.Calls.Last());

            Program.Run("resume");
            // Resuming does not count as a pause and logs no second summary.
            Assert.Equal(1, single.pauseTimes);
            Assert.Equal(0, single.totalGameTimeBeforePauseFormat);
            Assert.Equal("onApplicationPause False", IronSource.Agent.Calls.Last());
            Assert.Single(FB.LoggedEvents, e => e.logEvent == "fb_mobile_player_prefer");

            // A focus loss is no pause: not counted and no summary.
            Frames(3700);
            Application.SetFocus(false);
            Assert.Equal(1, single.pauseTimes);
            Assert.Equal(0, single.totalGameTimeBeforePauseFormat);
            Assert.Single(FB.LoggedEvents, e => e.logEvent == "fb_mobile_player_prefer");
        }
    }
}
