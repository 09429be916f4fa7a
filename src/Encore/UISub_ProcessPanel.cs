using System;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using DG.Tweening;
using Shapes;
using UniRx.Async;
using UniRx;
using ETModel.Common;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using UniRx.Triggers;
#if UNITY_IOS
using Unity.Advertisement.IosSupport;
#endif

#pragma warning disable CS0649

namespace ETModel.Encore
{
    public class UISub_ProcessPanel : UISub
    {
        public EEndType endType;
#pragma warning disable CS0649

        public Sprite shakeOn;

        public Sprite shakeOff;

        public Sprite audioOn;

        public Sprite audioOff;

        public Button shakeBtn;

        public Button audioBtn;

        public Button restoreBtn;

        public Button removeAdsBtn;

        public Button settingsBtn;

        public Button skinBtn;

        public Text title_Text;

        public Text title_msg;

        public Text mid_Text;

        public Button reviveBtn;

        public Text reviveText;

        public Image slideImg;

        public Text slideText;

        public Animator slideAnim;

        public Animator anim;


        public Animator reviveBtnAnim;

        public bool isDragToStart;

        private LocalizeMgr localMgr;

        private UISub_Input inputUI;

        private bool isBtnShow = false;

        public enum EEndType
        {
            Entry, MainMenu
            ,Lose1, Lose2, Lose3, Win
        }

        public virtual void Start()
        {
            endType = EEndType.Entry;
            reviveBtnAnim = reviveBtn.GetComponent<Animator>();
            title_Text.resizeTextMaxSize = title_Text.fontSize;
            title_msg.resizeTextMaxSize = title_msg.fontSize;
            mid_Text.resizeTextMaxSize = mid_Text.fontSize;
            reviveText.resizeTextMaxSize = reviveText.fontSize;
            title_Text.resizeTextForBestFit = true;
            title_msg.resizeTextForBestFit = true;
            mid_Text.resizeTextForBestFit = true;
            reviveText.resizeTextForBestFit = true;
            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnGameEndUIPop);
            Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnGameMainMenu);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStartNew);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnGameStartRevive);
            Game.delegateMgr.Sub<ConfigMgr>(this, OnConfigDown);
            localMgr = Game.GetMgr<LocalizeMgr>();
            settingsBtn.onClick.AddListener(OnSettings);
            removeAdsBtn.onClick.AddListener(OnRemoveAds);
            audioBtn.onClick.AddListener(OnMute);
            shakeBtn.onClick.AddListener(OnShake);
            reviveBtn.onClick.AddListener(OnRevive);
            skinBtn.onClick.AddListener(OnSkin);
            restoreBtn.gameObject.SetActive(false);
            Game.delegateMgr.Sub<GameSingletonMgrComp>(this, (mgr) =>
            {
                RemoveAdsDisableBtn(!mgr.m_playerDt.isRemoveAds);

                if(Game.SingletonMgrComp.m_playerDt.isShakeOn2)
                {
                    shakeBtn.GetComponent<Image>().sprite = shakeOn;
                }
                else
                {
                    shakeBtn.GetComponent<Image>().sprite = shakeOff;
                }

                if (Game.SingletonMgrComp.m_playerDt.isAudioOn)
                {
                    audioBtn.GetComponent<Image>().sprite = audioOn;
                }
                else
                {
                    audioBtn.GetComponent<Image>().sprite = audioOff;
                }
            });

            slideImg.gameObject.AddComponent<ObservablePointerDownTrigger>().OnPointerDownAsObservable().
                Subscribe(OnDown);
            inputUI = transform.parent.GetComponentInChildren<UISub_Input>();
            removeAdsBtn.GetComponent<IAPButton>().onPurchaseComplete.AddListener(OnPurchased);
            removeAdsBtn.GetComponent<IAPButton>().onPurchaseFailed.AddListener(OnPurchaseFailed);
        }

        private async void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            await UniTask.DelayFrame(20);

            switch (reason)
            {
                case PurchaseFailureReason.UserCancelled:
                    return;
            }

            LocalizeMgr local;

            if (Game.GetMgr(out local))
            {
                string prompt = local.GetByKey(25);
                NativeToolkit.ShowAlert("Oy!", prompt, null, "Ok");
            }
        }

        private async void OnPurchased(Product product)
        {
            Game.delegateMgr.Fire("", "RemoveAds", null);

            if (Game.GetMgr(out GameSingletonMgrComp sgMgr))
            {
                sgMgr.m_playerDt.isRemoveAds = true;

                if(Game.GetMgr(out SaverMgr saver))
                {
                    saver.Save(sgMgr.m_playerDt);
                }
            }

            await UniTask.DelayFrame(5);
            RemoveAdsDisableBtn(false);
            await UniTask.DelayFrame(20);

            if (Game.GetMgr(out LocalizeMgr local))
            {
                string prompt = local.GetByKey(27);
                NativeToolkit.ShowAlert("Oy!", prompt, null, "Ok");
            }

            $"去广告成功".Test();
        }

        private void RemoveAdsDisableBtn(bool isShow)
        {
            removeAdsBtn.enabled = isShow;
            removeAdsBtn.image.enabled = isShow;
            var img = removeAdsBtn.GetComponentInChildren<Image>();

            if (img)
            {
                img.enabled = isShow;
            }
        }

        private async void OnDown(PointerEventData obj)
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
            "Ondown".Test();

            if(isDragToStart)
            {
                isDragToStart = false;
                inputUI.OnBeginDrag(null);
                await UniTask.DelayFrame(10);
                Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameStart);
                Game.uiMgr.CreateMain("UI_Money");
                Game.delegateMgr.Fire("", "Interstital_Show", null);
            }
        }

        private void OnSkin()
        {
            Game.uiMgr.CreateMain(UIType.UI_Skin);
            Game.delegateMgr.Fire(skinBtn, "SkinPanelShow");
        }

        private void OnRevive()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
            Game.delegateMgr.Fire<(string, Action)>(("", (Action)ReviveCore), "Reward_Show", null);
        }

        private async void OnConfigDown(ConfigMgr obj)
        {
            await UniTask.Yield();
            Game.delegateMgr.Fire<(string, bool, Action)>(("", false, (Action)ReviveCore), "Rewared_Load", null);
        }

        private void ReviveCore()
        {
            Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.EncoreRevive);
        }

        private void OnShake()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
            Game.SingletonMgrComp.m_playerDt.isShakeOn2 = !Game.SingletonMgrComp.m_playerDt.isShakeOn2;

            if (Game.SingletonMgrComp.m_playerDt.isShakeOn2)
            {
                shakeBtn.GetComponent<Image>().sprite = shakeOn;
            }
            else
            {
                shakeBtn.GetComponent<Image>().sprite = shakeOff;
            }
            Game.SingletonMgrComp.SavePlayerData();
        }

        private void OnMute()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
            Game.SingletonMgrComp.m_playerDt.isAudioOn = !Game.SingletonMgrComp.m_playerDt.isAudioOn;

            if (Game.SingletonMgrComp.m_playerDt.isAudioOn)
            {
                audioBtn.GetComponent<Image>().sprite = audioOn;
            }
            else
            {
                audioBtn.GetComponent<Image>().sprite = audioOff;
            }
            Game.SingletonMgrComp.SavePlayerData();
        }

        private void OnRemoveAds()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
        }

       

        private void OnSettings()
        {
            SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.Selection);
            isBtnShow = !isBtnShow;

            if (Game.SingletonMgrComp.m_playerDt.isShakeOn2)
            {
                shakeBtn.GetComponent<Image>().sprite = shakeOn;
            }
            else
            {
                shakeBtn.GetComponent<Image>().sprite = shakeOff;
            }
            if (Game.SingletonMgrComp.m_playerDt.isAudioOn)
            {
                audioBtn.GetComponent<Image>().sprite = audioOn;
            }
            else
            {
                audioBtn.GetComponent<Image>().sprite = audioOff;
            }

            audioBtn.transform.parent.gameObject.SetActive(isBtnShow);
            shakeBtn.transform.parent.gameObject.SetActive(isBtnShow);

            restoreBtn.gameObject.SetActive(false);
        }

        protected async void OnGameStartRevive(AllDelegate.GameStartRevive obj)
        {
            anim.SetTrigger("Begin");

            int BeginHash = 0;
            if (anim.CurrentAnimatorInfoNameIs("Main"))
            {
                BeginHash = Animator.StringToHash("Begin");
            }
            else
            {
                BeginHash = Animator.StringToHash("LoseBegin");
            }

            while (!anim.IsCompleted(BeginHash, 1f))
            {
                await UniTask.Yield();
            }

            anim.SetInteger("State", 0);
        }

        protected async void OnGameStartNew(AllDelegate.GameStartNew obj)
        {
            anim.SetTrigger("Begin");

            int BeginHash = 0;
            if (anim.CurrentAnimatorInfoNameIs("Main"))
            {
                BeginHash = Animator.StringToHash("Begin");
            }
            else
            {
                BeginHash = Animator.StringToHash("LoseBegin");
            }

            while (!anim.IsCompleted(BeginHash, 1f))
            {
                await UniTask.Yield();
            }

            anim.SetInteger("State", 0);
        }

        protected async void OnGameMainMenu(AllDelegate.GameMainMenu obj)
        {
            isDragToStart = true;
            await UniTask.Yield();
            await Changetype(EEndType.MainMenu);
        }

        protected void OnGameEnd(AllDelegate.GameEnd obj)
        {
        }

        protected async void OnGameEndUIPop(AllDelegate.GameEndUIPop obj)
        {
            isDragToStart = true;
            await UniTask.Yield();

            if(obj.isWin)
            {
                await Changetype(EEndType.Win);
            }
            else if(!obj.is2ndLose)
            {
                await Changetype(EEndType.Lose1);
            }
            else
            {
                await Changetype(EEndType.Lose2);
            }
        }

        private async UniTask Changetype(EEndType type)
        {
            anim.speed = 1;

            isBtnShow = false;
            audioBtn.transform.parent.gameObject.SetActive(isBtnShow);
            shakeBtn.transform.parent.gameObject.SetActive(isBtnShow);

            if (Game.SingletonMgrComp)
            {
                RemoveAdsDisableBtn(!Game.SingletonMgrComp.m_playerDt.isRemoveAds);
            }
            endType = type;
            switch (type)
            {
                case EEndType.MainMenu:
                    slideText.fontSize = 30;
                    anim.SetInteger("State", 1);
                    title_msg.text = string.Empty;
                    title_Text.text = localMgr.GetByKey(12);
                    slideText.text = localMgr.GetByKey(9);
                    mid_Text.text = string.Format(localMgr.GetByKey(13), Game.SingletonMgrComp.m_playerDt.showLevel);
                    break;
                case EEndType.Lose1:
                    int localResult = UnityEngine.Random.Range(0, 100);
                    if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        if(localResult > 20)
                        {
                            anim.SetInteger("State", -1);
                            ShowReviveBtnLater();
                            slideText.fontSize = 18;
                            title_msg.text = localMgr.GetByKey(4);
                            title_Text.text = localMgr.GetByKey(3);
                            slideText.text = localMgr.GetByKey(10);
                            break;
                        }
                    }

                    bool isSuccess = false;
                    if(!(Game.SingletonMgrComp.useUnityAds) && Game.GetMgr(out SDK_IronSourceMgrComp sdkmgr))
                    {
                        isSuccess = sdkmgr.rewardedAd.isReady;
                    }

                    if(isSuccess)
                    {
                        anim.SetInteger("State", -1);
                        ShowReviveBtnLater();
                        slideText.fontSize = 18;
                        title_msg.text = localMgr.GetByKey(4);
                        title_Text.text = localMgr.GetByKey(3);
                        slideText.text = localMgr.GetByKey(10);
                    }
                    else
                    {
                        anim.SetInteger("State", -2);
                        ShowReviveBtnLater();
                        slideText.fontSize = 30;
                        title_msg.text = localMgr.GetByKey(4);
                        title_Text.text = localMgr.GetByKey(3);
                        slideText.text = localMgr.GetByKey(9);
                        mid_Text.text = string.Format(localMgr.GetByKey(13), Game.SingletonMgrComp.m_playerDt.showLevel);
                    }
                    break;
                case EEndType.Lose2:
                    slideText.fontSize = 30;
                    anim.SetInteger("State", 1);
                    title_msg.text = localMgr.GetByKey(6);
                    title_Text.text = localMgr.GetByKey(5);
                    slideText.text = localMgr.GetByKey(9);
                    mid_Text.text = string.Format(localMgr.GetByKey(13), Game.SingletonMgrComp.m_playerDt.showLevel);
                    break;
                case EEndType.Lose3:
                    slideText.fontSize = 30;
                    anim.SetInteger("State", 1);
                    title_msg.text = localMgr.GetByKey(8);
                    title_Text.text = localMgr.GetByKey(7);
                    slideText.text = localMgr.GetByKey(9);
                    mid_Text.text = string.Format(localMgr.GetByKey(13), Game.SingletonMgrComp.m_playerDt.showLevel);
                    break;
                case EEndType.Win:
                    slideText.fontSize = 30;
                    anim.SetInteger("State", 1);
                    title_msg.text = localMgr.GetByKey(2);
                    title_Text.text = localMgr.GetByKey(1);
                    slideText.text = localMgr.GetByKey(9);
                    mid_Text.text = string.Format(localMgr.GetByKey(13), Game.SingletonMgrComp.m_playerDt.showLevel);
                    break;
            }
            reviveText.text = localMgr.GetByKey(11);
        }

        private async void ShowReviveBtnLater()
        {
            await UniTask.Delay(1100);
            reviveBtnAnim.SetTrigger("Show");
        }
    }
}
