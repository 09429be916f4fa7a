/*
 * Tracks which dance, skin and end items are unlocked and which dance is selected, saving each
 * category through PlayerPrefs. UnLock holds one category's flags and pricing. EncoreSkinMgrComp
 * loads all three categories in Awake and applies the selected dance by swapping the win clip in
 * an AnimatorOverrideController. It also sells random locked dances for coins. UI slots read
 * clicked, selected and boArr to draw themselves, and call back through SetDance and
 * SetDanceIndex.
 */
using UniRx.Async;
using ETModel.Common;
using ETModel.Common.Utls;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel.Encore
{
    [System.Serializable]
    public class UnLock
    {
        public string playerPrefsKey;

        public bool[] boArr;
        /// <summary>
        /// selected is the equipped item and is saved; clicked is the item highlighted in the UI
        /// and is never saved.
        /// </summary>
        public int selected;
        public int clicked;
        // 每次解锁需要的金币
        public int baseCoin;
        public int incCoin;
        public int maxCoin;

        public int UnlockedCount
        {
            get
            {
                int count = 0;
                if(boArr!=null)
                foreach (var item in boArr)
                {
                    if (item)
                    {
                        count++;
                    }
                }
                return count;
            }
        }


        //每一种各自的unlock金额不同

        public int NeededCoin
        {
            get
            {
                // The price rises by incCoin per unlocked item, counting the free item 0, and is
                // capped at maxCoin. Example with base 100, inc 50 and max 300: three unlocked
                // gives min(300, 250) = 250, and five unlocked gives 300.
                return Mathf.Min(maxCoin, baseCoin + incCoin * UnlockedCount);
            }
        }

        // 获取所有是否都是unlocked的
        public bool IsAllUnlocked
        {
            get
            {
                // Unlike UnlockedCount, this needs boArr to be assigned.
                int unlockCount = 0;
                for (int i = 0; i < boArr.Length; i++)
                {
                    if (boArr[i])
                    {
                        unlockCount++;
                    }
                }
                return unlockCount == boArr.Length;
            }
        }

        public void GetAmount()
        {
            // Loads flags from PlayerPrefs, defaulting to locked. Entry 0 is forced true without
            // being read.
            for (int i = 0; i < boArr.Length; i++)
            {
                if (i == 0)
                {
                    boArr[i] = true;
                    continue;
                }
                boArr[i] = Convert.ToBoolean(PlayerPrefs.GetInt(string.Format("{0}_{1}",playerPrefsKey, i), 0));
            }
            selected = PlayerPrefs.GetInt(playerPrefsKey + "_selected", 0);
        }

        public void SetAmount()
        {
            // Writes every flag except entry 0, which is reset to true in memory, then saves to
            // disk.
            for (int i = 0; i < boArr.Length; i++)
            {
                if (i == 0)
                {
                    boArr[i] = true;
                    continue;
                }
                PlayerPrefs.SetInt(string.Format("{0}_{1}", playerPrefsKey, i), Convert.ToInt32(boArr[i]));
            }
            PlayerPrefs.SetInt(playerPrefsKey + "_selected", selected);

            PlayerPrefs.Save();
        }

    }

    /// <summary>
    /// 3种皮肤 跳舞 拖尾 杀戮
    /// </summary>
    public class EncoreSkinMgrComp : MonoMgr<EncoreSkinMgrComp>
    {
        public List<Sprite> danceImgArr;

        public SkinData_ConfigSO skinSo;
        public AnimatorOverrideController ov;
        public bool SetToggle;
        public AnimationClip[] danceList;

        public UnLock dance;
        public UnLock skin;
        public UnLock end;

        public Sprite unlocked;
        public Sprite selected;
        public Sprite locked;

        public Sprite unlockedOuter;
        public Sprite lockedOuter;
        public EncoreSkinType current;

        private PlayerMoneyMgrComp moneyMgr;

        void OnValidate()
        {
            // When no config is assigned, loads it from Resources and sizes each category's array
            // from its counts, dropping earlier flags.
            if (!skinSo)
            {
                skinSo = Resources.Load<SkinData_ConfigSO>("_Configs/SkinData");
                var skinData = skinSo.GetOne() as SkinData;
                dance.boArr = new bool[skinData.danceCount];
                skin.boArr = new bool[skinData.skinCount];
                end.boArr = new bool[skinData.endCount];
            }
            // SetToggle picks the direction: on writes the inspector flags into PlayerPrefs, and
            // off reads PlayerPrefs back into the inspector.
            if (SetToggle)
            {
                dance?.SetAmount();
                skin?.SetAmount();
                end?.SetAmount();
            }
            else
            {
                dance?.GetAmount();
                skin?.GetAmount();
                end?.GetAmount();
            }

            // With an override controller assigned, the highlight follows the saved selection and
            // that dance is applied.
            if (ov)
            {
                dance.clicked = dance.selected;
                SetDance(dance.selected);
            }

        }

        protected override void Awake()
        {
            base.Awake();
            dance?.GetAmount();
            skin?.GetAmount();
            end?.GetAmount();

            SetDance(dance.selected);
            current = EncoreSkinType.Dance;
        }

        void Start()
        {
            // TryUnlock uses moneyMgr, so it depends on Start having run.
            moneyMgr = Game.GetMgr<PlayerMoneyMgrComp>();
        }

        public void SetDanceIndex(int index)
        {
            // Updates selected in memory only; it reaches PlayerPrefs only when SetAmount runs.
            dance.selected = index;
            SetDance(index);
        }


        /// <summary>
        /// 获取type对应的皮肤解锁种类数目
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetTypeCount(EncoreSkinType type)
        {
            switch (type)
            {
                case EncoreSkinType.Dance:
                    return dance.boArr.Length;
                case EncoreSkinType.End:
                    return end.boArr.Length;
                case EncoreSkinType.SKin:
                    return skin.boArr.Length;
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// enter=true 
        /// exit=false
        /// </summary>
        /// <param name="isEnter"></param>
        public void PreviewDance(bool isEnter)
        {
            Game.delegateMgr.Fire(new AllDelegate.PreviewDance() { isEnter = isEnter });
        }

        private void Update()
        {
        }

        /// <summary>
        /// 改变某个index的舞蹈动作
        /// </summary>
        /// <param name="index"></param>
        public void SetDance(int index)
        {
            // Finds the first override whose original clip name contains "p_win" and points it at
            // the chosen dance. The index is clamped, so index 9 with four dances plays the last
            // one. If no such clip exists, the overrides are applied unchanged.
            List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            ov.GetOverrides(overrides);

            for (int i = 0; i < overrides.Count; i++)
            {
                KeyValuePair<AnimationClip, AnimationClip> item = overrides[i];
                if (item.Key.name.Contains("p_win"))
                {
                    overrides[i] = new KeyValuePair<AnimationClip, AnimationClip>(item.Key, danceList[Mathf.Clamp(index, 0, danceList.Length - 1)]);
                    break;
                }
            }
            ov.ApplyOverrides(overrides);
        }

        public int TryUnlock(EncoreSkinType type, UI_SkinSlot unlockslot)
        {
            // Only Dance is handled, and other types return 0. The result is -1 when coins are
            // short or every dance is unlocked; otherwise it is the index about to unlock.
            int rnd = 0;
            if (type == EncoreSkinType.Dance)
            {
                int needcoin = dance.NeededCoin;
                if (!moneyMgr.TryUse(Money.EType.Coin, needcoin))
                {
                    Log.Test($"{type} : 钱不够");
                    return -1;
                }
                bool isunlocked = true;
                var allSlots = Game.uiMgr.Get(UIType.UI_Skin).GetSub<UISub_Skin>().slots;
                if (dance.IsAllUnlocked)
                {
                    return -1;
                }

                // The loop ends because the check above leaves at least one locked dance. Example:
                // flags [true, false, true] can only exit with rnd 1.
                do
                {
                    rnd = UnityEngine.Random.Range(0, dance.boArr.Length);
                    isunlocked = dance.boArr[rnd];
                }
                while (isunlocked);

                // Slots are ordered by dance index, so slot rnd shows the won dance. Its images
                // are copied into the passed slot for immediate display.
                var unlockedSlot = allSlots[rnd];
                unlockslot.fgImg.sprite = unlockedSlot.fgImg.sprite;
                unlockslot.previewImg.sprite = unlockedSlot.previewImg.sprite;

                SetUnlock(allSlots);
                // This save runs while the new flag is still unset; SetUnlock saves again after
                // marking it.
                dance.SetAmount();

                if (Game.GetMgr<SDK_FaceBookComponent>(out var fb))
                {
                    // NeededCoin still equals the price just paid, because the new flag is set
                    // only after the delay.
                    fb.LogAppEvent("fb_mobile_unlock_skin", null, new (string, object)[]
                    {
                        ("fb_unlock_skin_index", rnd),
                        ("fb_unlock_skin_money", dance.NeededCoin)
                    });
                }

                // After 3.4 seconds, fires "AfterSkinMgrunlcoked", marks rnd unlocked, selects and
                // highlights it, re-inits every dance slot, applies the dance and saves. TryUnlock
                // has already returned by then.
                async void SetUnlock(List<UI_SkinSlot> slots)
                {
                    await UniTask.Delay(TimeSpan.FromSeconds(3.4f));
                    Game.delegateMgr.FireAction("AfterSkinMgrunlcoked");

                    dance.boArr[rnd] = true;
                    dance.selected = rnd;
                    dance.clicked = rnd;

                    for (int i = 0; i < slots.Count; i++)
                    {
                        slots[i].Init(EncoreSkinType.Dance, i);
                    }

                    SetDanceIndex(rnd);
                    dance.SetAmount();
                }


            }
            return rnd;
        }

        public Sprite GetDanceImg(int index)
        {
            index = Mathf.Clamp(index, 0, danceImgArr.Count - 1);
            return danceImgArr[index];
        }

        public Sprite GetFgImg(bool isSelected, bool isUnlocked)
        {
            // Selected takes precedence over unlocked, and locked is used only when the item is
            // neither.
            if (isSelected)
            {
                return selected;
            }
            else if (isUnlocked)
            {
                return unlocked;
            }
            else
            {
                return locked;
            }
        }

        public Sprite GetOuterBg(bool isClicked, bool isUnlocked)
        {
            if (isClicked)
            {
                if (isUnlocked)
                {
                    return unlockedOuter;
                }
                else
                {
                    return lockedOuter;
                }
            }
            else
            {
                // A slot that isn't clicked gets no outer frame, and the slot disables that image
                // too.
                return null;
            }

        }
    }
}
