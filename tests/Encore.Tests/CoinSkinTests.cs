using System;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Program = Example.Program;

namespace Encore.Tests
{
    /// <summary>
    /// Issue 5: coins (PlayerMoneyMgrComp, the counter panel UI_Money with UISub_Rock) and dance skins (the shop UI_Skin
    /// with UISub_Skin and its slots, EncoreSkinMgrComp, PlayerSkin, CameraMgrComp).
    /// </summary>
    public class CoinSkinTests
    {
        const string Shop = "UI/Pop/UI_Skin(Clone)";
        static PlayerMoneyMgrComp Wallet => Game.GetMgr<PlayerMoneyMgrComp>();
        static Money Coin => Wallet.moneyDict[Money.EType.Coin];
        static EncoreSkinMgrComp Skins => Game.GetMgr<EncoreSkinMgrComp>();
        static string Dance => ((AnimatorOverrideController)Skins.ov)["p_win"]?.name;

        /// <summary>The world's data folder (FreshWorld's).</summary>
        static string Data => Path.GetDirectoryName(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH"));

        /// <summary>The game in a fresh world at the main menu, its log silenced.</summary>
        static void Open()
        {
            Console.SetOut(new StringWriter());
            Program.Start();
            Program.Run("frames 300");
        }

        static string SavedCoinsFile => Path.Combine(Data, "coins.txt");

        [Fact]
        public void CoinsEarnedAtTheFinishCountUpOnTheCounterAndAreReadBackOnTheNextStart()
        {
            var data = ExampleRunner.NewDataFolder();
            FreshWorld.Run(typeof(CoinSkinTests), nameof(EarnBody), data);
            FreshWorld.Run(typeof(CoinSkinTests), nameof(ReadBackBody), data);
            Directory.Delete(data, true);
        }

        static void EarnBody()
        {
            Open();
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            // The straight run reaches the finish, where the carried blocks are thrown and coins fly to the counter.
            Program.Run("frames 1000");
            var label = GameObject.Find("UI/Pop/UI_Money(Clone)/Amount").GetComponent<Text>();
            var shown = new System.Collections.Generic.List<int>();
            for (int i = 0; i < 120; i++)
            {
                Program.Run("frames 5");
                shown.Add(int.Parse(label.text));
            }
            Assert.True(Coin.curCount > 0);
            Assert.Equal(Coin.curCount, shown.Last());
            // One coin at a time as each one lands: the counter passes through values between 0 and the total.
            Assert.Contains(shown, v => v > 0 && v < Coin.curCount);
            Assert.Equal(shown.OrderBy(v => v), shown);
            File.WriteAllText(SavedCoinsFile, Coin.curCount.ToString());
        }

        static void ReadBackBody()
        {
            Open();
            int saved = int.Parse(File.ReadAllText(SavedCoinsFile));
            Assert.Equal(saved, Coin.curCount);
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            Program.Run("frames 90");
            Assert.Equal(saved.ToString(), GameObject.Find("UI/Pop/UI_Money(Clone)/Amount").GetComponent<Text>().text);
        }

        [Fact]
        public void TheShopUnlocksADanceForItsPriceThenSelectsAndPreviewsDances() => FreshWorld.Run(typeof(CoinSkinTests), nameof(ShopBody));

        static void ShopBody()
        {
            // No run first, so the coin counter panel was never made; the coins are those of an earlier session.
            Open();
            int price = Skins.dance.NeededCoin;
            Wallet.AddAmount(Money.EType.Coin, price);
            var camera = Game.GetMgr<CameraMgrComp>();
            var preview = UnityEngine.Object.FindObjectOfType<PlayerSkin>();

            Program.Run("click UI/Dynamic/UI_Process/Skins");
            Program.Run("frames 30");
            var panel = Game.uiMgr.Get(UIType.UI_Skin);
            var shop = panel.GetSub<UISub_Skin>();
            Assert.Equal(UIMain.State.Showed, panel.FsmState);
            Assert.Equal(6, shop.slots.Count);
            Assert.True(shop.slots[0].isUnlocked && shop.slots[0].isSelected);
            Assert.All(shop.slots.Skip(1), s => Assert.False(s.isUnlocked || s.btn.interactable));
            Assert.Equal(price.ToString(), shop.money.text);
            Assert.True(shop.unlock.interactable);
            // The panel's show reaches the camera and the preview runner.
            Assert.Equal(CameraMgrComp.EState.SKin, camera.s);
            Assert.True(camera.cam2.gameObject.activeSelf && !camera.cam1.gameObject.activeSelf);
            Assert.True(preview.render.enabled);

            Program.Run($"click {Shop}/Unlock");
            Program.Run("frames 1");
            Assert.Equal(0, Coin.curCount);
            Assert.Equal(1, Skins.dance.UnlockedCount);
            // The won dance is unlocked and selected after the delay, and saved.
            Program.Run("frames 240");
            int won = Enumerable.Range(1, 5).Single(i => Skins.dance.boArr[i]);
            Assert.Equal(won, Skins.dance.selected);
            Assert.Equal(1, PlayerPrefs.GetInt($"dance_{won}"));
            Assert.Equal(won, PlayerPrefs.GetInt("dance_selected"));
            Assert.Equal(Skins.danceList[won].name, Dance);
            Assert.True(shop.slots[won].isSelected && !shop.slots[0].isSelected);
            Assert.True(shop.unlock.gameObject.activeSelf && !shop.unlock.interactable);

            Program.Run($"click {Shop}/Scroll/Content/Dance-0/Select");
            Program.Run("frames 5");
            Assert.Equal(0, Skins.dance.selected);
            Assert.Equal(Skins.danceList[0].name, Dance);
            Assert.True(preview.anim.GetCurrentAnimatorStateInfo(0).IsName("Win"));

            Program.Run($"click {Shop}/Close");
            Program.Run("frames 30");
            Assert.Equal(UIMain.State.Closed, panel.FsmState);
            Assert.Equal(CameraMgrComp.EState.Normal, camera.s);
            Assert.True(camera.cam1.gameObject.activeSelf && !camera.cam2.gameObject.activeSelf);
            Assert.False(preview.render.enabled);
            Assert.Equal(Skins.danceList[0].name, Dance);
        }

        [Fact]
        public void ReopenedAfterAnotherTabTheShopRefreshesTheUnlockButtonForTheCoins() => FreshWorld.Run(typeof(CoinSkinTests), nameof(ReopenBody));

        static void ReopenBody()
        {
            Open();
            Program.Run("click UI/Dynamic/UI_Process/Skins");
            Program.Run("frames 30");
            var shop = Game.uiMgr.Get(UIType.UI_Skin).GetSub<UISub_Skin>();
            Assert.False(shop.unlock.interactable);
            // The skin tab (the tab's click calls ChangeType), then the shop closes and the price comes in.
            shop.ChangeType((int)EncoreSkinType.SKin);
            Program.Run($"click {Shop}/Close");
            Program.Run("frames 30");
            Wallet.AddAmount(Money.EType.Coin, Skins.dance.NeededCoin);
            Program.Run("click UI/Dynamic/UI_Process/Skins");
            Program.Run("frames 30");
            Assert.True(shop.unlock.interactable);
            Assert.Equal(shop.canUnlock, shop.unlock.image.sprite);
        }

        [Fact]
        public void CoinsFlyFromThePoolParentWhenTheCountersPoolParentIsGone() => FreshWorld.Run(typeof(CoinSkinTests), nameof(GoneParentBody));

        static void GoneParentBody()
        {
            Open();
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            Program.Run("frames 30");
            var counter = Game.uiMgr.Get("UI_Money").GetSub<UISub_Rock>();
            // The pool's parent reads as null to the engine (destroyed), so the coin looks up the scene's PoolParent.
            var gone = new GameObject("Gone");
            UnityEngine.Object.DestroyImmediate(gone);
            counter.pool.parent = gone;
            counter.NewWorldImageAnimation(Vector3.zero);
            Assert.True(counter.pool.parent == GameObject.Find("PoolParent"));
        }

        [Fact]
        public void ThePriceGrowsWithEachUnlockUpToItsCap()
        {
            var dance = new UnLock { baseCoin = 100, incCoin = 50, maxCoin = 250, boArr = new[] { true, false, false, false, false } };
            Assert.Equal(150, dance.NeededCoin);
            dance.boArr = new[] { true, true, true, true, false };
            Assert.Equal(250, dance.NeededCoin);
        }

        [Fact]
        public void UnlocksAndTheSelectionAreReadBackAtTheStartAndDanceZeroIsAlwaysUnlocked() => FreshWorld.Run(typeof(CoinSkinTests), nameof(ReadBackUnlocksBody));

        static void ReadBackUnlocksBody()
        {
            // What an earlier session saved, with dance 0 stored as locked.
            PlayerPrefs.SetInt("dance_0", 0);
            PlayerPrefs.SetInt("dance_2", 1);
            PlayerPrefs.SetInt("dance_selected", 2);
            PlayerPrefs.Save();
            Open();
            Assert.Equal(new[] { true, false, true, false, false, false }, Skins.dance.boArr);
            Assert.Equal(2, Skins.dance.selected);
            Assert.Equal(Skins.danceList[2].name, Dance);

            // Saving never stores dance 0, and keeps it unlocked.
            Skins.dance.boArr[0] = false;
            Skins.dance.SetAmount();
            Assert.True(Skins.dance.boArr[0]);
            Assert.Equal(0, PlayerPrefs.GetInt("dance_0"));
        }

        [Fact]
        public void TheExactBalanceCanBeSpentAndAShortOneBuysNothing() => FreshWorld.Run(typeof(CoinSkinTests), nameof(SpendBody));

        static void SpendBody()
        {
            Open();
            Wallet.AddAmount(Money.EType.Coin, 5);
            Assert.False(Wallet.TryUse(Money.EType.Coin, 6));
            Assert.Equal((5, 0), (Coin.curCount, Coin.consumedCount));
            Assert.True(Wallet.TryUse(Money.EType.Coin, 5));
            Assert.Equal((0, 5), (Coin.curCount, Coin.consumedCount));
            var saved = Game.GetMgr<SaverMgr>().Load<Money>("Coin");
            Assert.Equal((0, 5), (saved.curCount, saved.consumedCount));

            // Too few coins for the price: TryUnlock spends nothing and nothing unlocks, even after the unlock delay.
            Wallet.AddAmount(Money.EType.Coin, Skins.dance.NeededCoin - 1);
            Assert.Equal(-1, Skins.TryUnlock(EncoreSkinType.Dance, null));
            Program.Run("frames 240");
            Assert.Equal(Skins.dance.NeededCoin - 1, Coin.curCount);
            Assert.Equal(1, Skins.dance.UnlockedCount);
        }
    }
}
