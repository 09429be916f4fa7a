/*
 * One tile of the skin panel. Init redraws it from the manager's dance state: highlight,
 * selection, lock, button, sprites and localized label. OnSelect moves the highlight and either
 * equips an unlocked dance or only previews a locked one. It then re-inits the slots that lost
 * their marks and fires a preview.
 */
using DG.Tweening;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UI_SkinSlot : NeeMono
    {

        private EncoreSkinType type;
        public bool isClicked;
        public bool isSelected;
        public bool isUnlocked;
        public int index;
        public Image previewImg;
        public Image fgImg;
        public Image fgbg;
        public Image outerfg;
        public Button btn;
        public Text label;

        private EncoreSkinMgrComp skinMgr;
        private LocalizeMgr localize;
        void Start()
        {
            skinMgr = skinMgr ?? Game.GetMgr<EncoreSkinMgrComp>();
            localize = localize ?? Game.GetMgr<LocalizeMgr>();
        }

        public void Init(EncoreSkinType type, int index)
        {
            // Fetched here as well because Init can run before Start.
            skinMgr = skinMgr ?? Game.GetMgr<EncoreSkinMgrComp>();
            localize = localize ?? Game.GetMgr<LocalizeMgr>();
            name = $"{type}-{index}";
            this.type = type;
            this.index = index;
            if (type == EncoreSkinType.Dance)
            {
                isClicked = this.index == skinMgr.dance.clicked;
                isSelected = this.index == skinMgr.dance.selected;
                isUnlocked = skinMgr.dance.boArr[this.index];
                if (isUnlocked)
                {
                    this.btn.interactable = true;
                }
                else
                {
                    this.btn.interactable = false;
                }

                previewImg.sprite = skinMgr.GetDanceImg(index);
                fgImg.sprite = skinMgr.GetFgImg(isSelected, isUnlocked);
                outerfg.sprite = skinMgr.GetOuterBg(isClicked, isUnlocked);
                outerfg.enabled = isClicked;
                // Label keys are 1-based, so index 0 reads "dance-1".
                label.text = localize.GetByKey($"dance-{index + 1}");
            }
            // The lock overlay shows only on slots that aren't unlocked.
            fgbg.enabled = !isUnlocked;
        }

        public void InitText(int index)
        {
            localize = localize ?? Game.GetMgr<LocalizeMgr>();
            label.text = localize.GetByKey($"dance-{index + 1}");

        }



        public void OnSelect()
        {
            if (!isClicked)
            {
                // clicked moves before the old slot re-inits, so that slot redraws as not clicked.
                var old = Game.uiMgr.Get(UIType.UI_Skin).GetSub<UISub_Skin>().slots[skinMgr.dance.clicked];

                var oldClicked = skinMgr.dance.clicked;

                skinMgr.dance.clicked = index;
                old.Init(type, oldClicked);
            }



            if (type == EncoreSkinType.Dance)
            {
                if (isUnlocked)
                {
                    var oldslot = Game.uiMgr.Get(UIType.UI_Skin).GetSub<UISub_Skin>().slots[skinMgr.dance.selected];
                    var oldSelected = skinMgr.dance.selected;
                    // Same order for selection: SetDanceIndex updates selected first, then the old
                    // slot redraws as unselected. The choice isn't saved here.
                    skinMgr.SetDanceIndex(index);
                    oldslot.Init(type, oldSelected);
                }
                else
                {
                    // A locked dance plays as a preview without changing the equipped one.
                    skinMgr.SetDance(index);
                }
            }
            else
            {
                Log.Test("功能尚未完成");
            }

            // Also refreshes this slot's own highlight and selection marks.
            Init(type, index);// 更改一下文字

            skinMgr.PreviewDance(true);
        }




    }

}
