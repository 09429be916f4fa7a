/*
 * Decides when to show a native rate-the-app prompt after winning levels, and stores the player's
 * answer through SaverMgr. Awake loads the saved Date and subscribes to GameEndUIPop. OnEnd passes
 * only wins above level 2, TryRateMyApp applies the saved-answer gates, and AppRated records the
 * reply from NativeToolkit.
 */
using System;
using MoreMountains.Tools;
using UniRx.Async;
using UnityEngine;

namespace ETModel
{
    public class Sdk_RateMyAppMgr : MonoMgr<Sdk_RateMyAppMgr>
    {
        [Serializable]
        public class Date
        {
            public int rated = -1;// -1 not, 0 cancel, 1 later, 2 rated 
            public int targetLevel = 4;
        }

        public Date dt;
        SaverMgr saver;
        LocalizeMgr local;

        protected override void Awake()
        {
            saver = Game.GetMgr<SaverMgr>();
            local = Game.GetMgr<LocalizeMgr>();

            // With nothing saved, Load returns a new Date with rated -1 and targetLevel 4.
            dt = saver.Load<Date>();

            Game.GetMgr<DelegateMgr>()?.Sub<AllDelegate.GameEndUIPop>(this, OnEnd);
        }


        void OnEnd(AllDelegate.GameEndUIPop obj)
        {
            if (obj.currentLevel > 2
                && obj.isWin)
            {
                TryRateMyApp(obj);
            }
        }

        /// <summary>
        /// The only place that saves rated 0 or 2, since AppRated saves only on "1".
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            {

                SaverMgr savMgr;
                if (pause && Game.GetMgr<SaverMgr>(out savMgr))
                {
                    savMgr.Save(dt);
                }
            }
        }


        public void TryRateMyApp(AllDelegate.GameEndUIPop obj)
        {
            //-1 未弹出  0 拒绝 1 稍后 2 评分
            if (dt.rated == 0 || dt.rated == 2)//已弹过了  
                return;

            // With rated -1 and targetLevel 4, a win at level 3 stops here, while level 4 goes on
            // to the levelPassed check.
            if (dt.rated == -1
                && obj.currentLevel < dt.targetLevel)// not pup  level not reach
                return;

            if (Game.GetMgr<CommonMgr>().levelPassed < 2)//not first time
                return;

            // If "later" was answered while the player's currentLevel was 5, targetLevel became 9,
            // so wins below level 9 stop here.
            if (dt.rated == 1
                && obj.currentLevel < dt.targetLevel)//later
                return;

            // Prompt texts come from LocalizeMgr entries 17 to 21, and the app id from the "appId"
            // key.
            string promtkey_Label01 = local.GetByKey(17);
            string promtkey_Label02 = local.GetByKey(18);
            string prombtn_know_Label03 = local.GetByKey(19);
            string prombtn_Yes_Label04 = local.GetByKey(20);
            string prombtn_No_Label05 = local.GetByKey(21);
            string appId = local.GetByKey("appId");

            NativeToolkit.RateApp(
             promtkey_Label01,
             promtkey_Label02,
             prombtn_know_Label03,
             prombtn_No_Label05,
             prombtn_Yes_Label04,
             appId,
             AppRated);

        }

        /// <summary>
        /// The reply is logged to AnalyserMgr when that manager exists. "0" stops future prompts,
        /// "1" postpones the prompt by four levels and saves at once, and "2" marks the app rated
        /// and shows a thanks alert after 30 frames. Any other reply leaves dt unchanged.
        /// </summary>
        async void AppRated(string obj)
        {
            if (Game.GetMgr<AnalyserMgr>(out var analyser))
            {
                analyser.LogAppEvent("fb_mobile_click_rat_my_app", null, ("fb_rate_my_app_type", obj));
            }

            switch (obj)
            {
                case "0":
                    //等级  后续不提示
                    dt.rated = 0;
                    break;
                case "1":
                    dt.rated = 1;
                    dt.targetLevel = Game.GetMgr<CommonMgr>().m_playerDt.currentLevel + 4;
                    saver.Save(dt);
                    break;
                case "2":
                    dt.rated = 2;
                    //二级弹窗  谢谢   目前同一句不做跳转
                    await UniTask.DelayFrame(30);

                    string okHappy02 = local.GetByKey(27);
                    NativeToolkit.ShowAlert("Oy!", okHappy02,
                        null,
                        "Ok");

                    break;
            }

        }

    }
}
