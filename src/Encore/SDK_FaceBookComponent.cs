/*
 * Wraps the Facebook SDK for analytics: it initializes the SDK once, then forwards app events with
 * named parameters. Awake does nothing unless SdkDefine.IsFB is set. Otherwise it activates the
 * app right away when the SDK is already initialized, or starts FB.Init and activates from
 * InitCallback. isInited gates LogAppEvent, so events logged before initialization finishes are
 * dropped rather than queued. AppEventName and AppEventParameterName hold the name strings that
 * callers pass in.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
namespace ETModel.Encore
{
    /// <summary>
    /// Facebook Sdk
    /// </summary>
    public class SDK_FaceBookComponent : MonoMgr<SDK_FaceBookComponent>
    {
        /// <summary>
        /// Event name strings passed as logEvent; the SDK receives the string value, not the
        /// constant's name.
        /// </summary>
        public static class AppEventName
        {
            public const string AchievedLevel = "fb_mobile_level_achieved";
            public const string ActivatedApp = "fb_mobile_activate_app";
            public const string AddedPaymentInfo = "fb_mobile_add_payment_info";
            public const string AddedToCart = "fb_mobile_add_to_cart";
            public const string AddedToWishlist = "fb_mobile_add_to_wishlist";
            public const string CompletedRegistration = "fb_mobile_complete_registration";
            public const string CompletedTutorial = "fb_mobile_tutorial_completion";
            public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
            public const string Purchased = "fb_mobile_purchase";
            public const string Rated = "fb_mobile_rate";
            public const string Searched = "fb_mobile_search";
            public const string SpentCredits = "fb_mobile_spent_credits";
            public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
            public const string ViewedContent = "fb_mobile_content_view";
            public const string LevelStart = "fb_mobile_level_start";
            public const string LevelRevive = "fb_mobile_level_revive";
            public const string LevelEnd = "fb_mobile_level_end";
            public const string PlayerPrefer = "fb_mobile_player_prefer";
            public const string PlayerClickRateMyApp = "fb_mobile_click_rat_my_app";
            public const string UnlockSKin = "fb_mobile_unlock_skin";
        }

        /// <summary>
        /// Keys for the pms tuples. A key may appear only once per call, since LogAppEvent adds the
        /// pairs to a Dictionary.
        /// </summary>
        public static class AppEventParameterName
        {
            public const string ContentID = "fb_content_id";
            public const string ContentType = "fb_content_type";
            public const string Currency = "fb_currency";
            public const string Description = "fb_description";
            public const string MaxRatingValue = "fb_max_rating_value";
            public const string NumItems = "fb_num_items";
            public const string PaymentInfoAvailable = "fb_payment_info_available";
            public const string RegistrationMethod = "fb_registration_method";
            public const string SearchString = "fb_search_string";
            public const string Success = "fb_success";
            public const string lvl_Level = "fb_lvl_level";
            public const string lvl_showLevel = "fb_lvl_showlevel";
            public const string Lvl_endState = "fb_end_state";
            public const string Lvl_tier = "fb_player_tier";
            public const string Lvl_tierscore = "fb_player_tier_score";
            public const string Lvl_SinglelevelTimeSection = "fb_level_single_time_section";
            public const string Lvl_SinglelevelTried = "fb_level_single_tried_section";
            public const string Lvl_levelTriedTotally = "fb_level_tried_totally";
            public const string Lvl_levelPassedTotaly = "fb_level_passed_totally";
            public const string Lvl_levelPassPercentSection = "fb_level_pass_percent_section";
            public const string Lvl_TotalTimeSection = "fb_total_time_section";
            public const string Lvl_isShakeOn = "fb_is_shake_on";
            public const string Lvl_isAudioOn = "fb_is_audio_on";
            public const string Lvl_isRemoveAds = "fb_is_remove_ads";
            public const string lvl_rated = "fb_rated";
            public const string Lvl_TotalGameTimeBeforePause = "fb_total_time_before_pause_section";
            public const string Lvl_fps = "fb_fps";
            public const string Lvl_pauseTimes = "fb_pause_times";
            public const string ClickRateMyAppType = "fb_rate_my_app_type";
            public const string UnlcokSkin_Index = "fb_unlock_skin_index";
            public const string UnlcokSkin_Money = "fb_unlock_skin_money";
        }
        /// <summary>
        /// Set once the SDK is initialized and the app activated; until then, LogAppEvent returns
        /// without sending anything.
        /// </summary>
        public bool isInited;

        #region mono
        protected override void Awake()
        {
            base.Awake();
            if (!SdkDefine.IsFB)
            {
                return;
            }

            // FB.Init is skipped when the SDK is already up, so activation happens on one path or
            // the other.
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
                isInited = true;
            }
            else
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback);
            }
        }

        /// <summary>
        /// isInited is set here, after Init completes (or in Awake when the SDK was already
        /// initialized).
        /// </summary>
        private void InitCallback()
        {
            FB.ActivateApp();
            isInited = true;
            Log.Test($"FB.IsInitialized: {FB.IsInitialized} ;FB.IsLoggedIn: {FB.IsLoggedIn}");
        }

        #endregion
        #region -----
        /// <summary>
        /// Reused across calls and cleared each time; it only builds the debug log text.
        /// </summary>
        StringBuilder builder;


        /// <summary>
        /// Sends logEvent with an optional valueToSum and any number of (name, value) pairs, and
        /// sends nothing when Facebook is disabled or not yet initialized. With no pairs, the SDK
        /// gets null parameters. Otherwise the pairs go into a new Dictionary, where a repeated
        /// name makes Add throw before anything is sent.
        /// </summary>
        public void LogAppEvent(string logEvent, float? valueToSum = null, params (string, object)[] pms)
        {
            if (!SdkDefine.IsFB)
            {
                return;
            }
            if (!isInited)
            {
                return;
            }
            if (pms == null || pms.Length == 0)
            {
                FB.LogAppEvent(logEvent, valueToSum, null);
                Log.Debug($"FaceBookComponent::LogAppEvent : {logEvent}");
                return;
            }
            builder = builder ?? new StringBuilder();
            builder.Clear();
            Dictionary<string, object> ps = new Dictionary<string, object>();

            for (int i = 0; i < pms.Length; i++)
            {
                // Each pair adds one line of the form name : value to the debug text.
                builder.Append("\n" + pms[i].Item1.ToString() + "  :  " + pms[i].Item2.ToString());
                ps.Add(pms[i].Item1, pms[i].Item2);
            }
            FB.LogAppEvent(logEvent, valueToSum, ps);
            Log.Debug($"FaceBookComponent::LogAppEvent :\n {builder}");
        }
        #endregion
    }



}
