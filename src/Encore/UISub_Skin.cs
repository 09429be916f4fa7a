/*
 * Skin selection panel. On showing, it switches the skin manager to the Dance type, sets up the
 * unlock button and fills the slot list from a pool. The button is hidden when everything is
 * unlocked, and it is clickable, with the matching sprite, only when the coin count reaches the
 * needed price. Unlocking goes through EncoreSkinMgrComp.TryUnlock. The AfterSkinMgrunlcoked event
 * refreshes the button and the price a frame later. On closing, the manager's dance index returns
 * to the selected entry.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using DG.Tweening;
using Shapes;
using UniRx.Async;
using UniRx;
using ETModel.Common;

#pragma warning disable CS0649

namespace ETModel.Encore
{
    public class UISub_Skin : UISub
    {
        /// <summary>
        /// parent.transform is read directly, so parent has to be assigned before the first Rent.
        /// </summary>
        [Serializable]
        public class SlotPool : MyObjectPool<UI_SkinSlot>
        {
            public UI_SkinSlot prefab;

            public GameObject parent;
        
            protected override UI_SkinSlot CreateInstance()
            {
                return Instantiate(prefab, parent.transform);
            }
        }

        public RectTransform content;

        public ScrollRect scrollRect;

        public Text money;

        public UI_SkinSlot unlockSlot;

        /// <summary>
        /// Animator on unlockSlot, played as "Unlock" after an unlock succeeds.
        /// </summary>
        Animator unlockSlotAnim;

        public SlotPool pool;

        EncoreSkinMgrComp skinMgr;

        public Button unlock;

        public Button close;

        public Sprite canUnlock;

        public Sprite cannotUnlock;

        private CanvasGroup cg;

        /// <summary>
        /// Slots currently rented from pool. InitSlots returns them all before renting a new set.
        /// </summary>
        public List<UI_SkinSlot> slots;

        /// <summary>
        /// The type the slots were last built for. ChangeType compares against it to skip a
        /// rebuild.
        /// </summary>
        private EncoreSkinType type;

        protected override void Awake()
        {
            base.Awake();
            unlockSlotAnim = unlockSlot.GetComponent<Animator>();
            // UIMgr.CreateMain shows the panel right after Awake, before Start.
            skinMgr = Game.GetMgr<EncoreSkinMgrComp>();
        }

        void Start()
        {
            unlock.onClick.AddListener(OnUnlock);
            close.onClick.AddListener(OnClose);
            Game.delegateMgr.SubAcion(this, AfterUnlocked, "AfterSkinMgrunlcoked");
            cg = unlock.GetComponent<CanvasGroup>();
        }

        private async void AfterUnlocked()
        {
            // The wait of one frame lets the manager's unlock state and coin count settle first.
            // With 300 coins and a price of 500 the button is disabled and shows cannotUnlock.
            // Exactly 500 coins enables it, because the check is inclusive.
            await UniTask.DelayFrame(1);
            unlock.gameObject.SetActive(!skinMgr.dance.IsAllUnlocked);
            
            int coins = Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount;
            bool canUnlocked = coins >= skinMgr.dance.NeededCoin;
            unlock.interactable = canUnlocked;
            unlock.image.sprite = canUnlocked ? canUnlock : cannotUnlock;
            Log.Error($"{coins} : {skinMgr.dance.NeededCoin}");
            money.text = skinMgr.dance.NeededCoin.ToString();
        }

        private void OnUnlock()
        {
            var unlockOneIndex = skinMgr.TryUnlock(type, unlockSlot);

            // A result of -1 means nothing was unlocked, so no text or animation is shown.
            if(unlockOneIndex != -1)
            {
                unlockSlot.InitText(unlockOneIndex);
                unlockSlotAnim.Play("Unlock");
            }

            // The button is hidden even when nothing was unlocked. AfterUnlocked can show it again
            // when its event fires.
            unlock.gameObject.SetActive(false);
            skinMgr.PreviewDance(true);
        }

        private void OnClose()
        {
            Game.uiMgr.Close(UIType.UI_Skin);
            Game.delegateMgr.Fire(close, "SkinPanelHide");
        }

        public override void OnClosing()
        {
            base.OnClosing();
            // Closing restores the selected dance, so a slot that was only clicked does not stay
            // applied.
            skinMgr.SetDanceIndex(skinMgr.dance.selected);
            skinMgr.dance.clicked = skinMgr.dance.selected;
        }

        public override void OnShowing()
        {
            base.OnShowing();
            money.text = skinMgr.dance.NeededCoin.ToString();
            // current is forced to Dance on every show, so the Dance branch below is the one that
            // runs.
            skinMgr.current = EncoreSkinType.Dance;
            switch (skinMgr.current)
            {
                case EncoreSkinType.Dance:
                    unlock.gameObject.SetActive(!skinMgr.dance.IsAllUnlocked);

                    int coins = Game.GetMgr<PlayerMoneyMgrComp>().moneyDict[Money.EType.Coin].curCount;
                    bool canUnlocked = coins >= skinMgr.dance.NeededCoin;
                    unlock.interactable = canUnlocked;
                    unlock.image.sprite = canUnlocked ? canUnlock : cannotUnlock;
                    Log.Error($"{coins} : {skinMgr.dance.NeededCoin}");
                    break;
                default:
                    break;
            }

            // type is recorded before the build, so a later ChangeType for the same type skips
            // rebuilding.
            type = skinMgr.current;
            InitSlots(skinMgr.current, skinMgr.GetTypeCount(type));
            skinMgr.PreviewDance(true);
        }

        public void ChangeType(int typeInt)
        {
            // The int is cast to the enum without a range check. skinMgr.current is updated even
            // when the slots are not rebuilt.
            EncoreSkinType type = (EncoreSkinType)typeInt;
            skinMgr.current = type;
            if (this.type != skinMgr.current)
            {
                this.type = skinMgr.current;
                InitSlots(type, skinMgr.GetTypeCount(type));
            }
        }

        public void InitSlots(EncoreSkinType encoreSkinType, int count)
        {
            slots = slots ?? new List<UI_SkinSlot>();

            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                // Destroyed or null entries are skipped rather than returned to the pool. The list
                // is still cleared.
                if(slot)
                {
                    pool.Return(slot);
                }
            }
            slots.Clear();

            for (int i = 0; i < count; i++)
            {
                var slot = pool.Rent();
                slots.Add(slot);
                // Slot i is set up for index i of that type. A count of zero leaves the list
                // empty.
                slot.Init(encoreSkinType, i);
            }
        }
    }
}
