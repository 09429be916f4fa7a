/*
 * Forwards analytics events to subscribers of onLogAppEvent once reporting has been switched on
 * through isInited. Setting isInited to true raises onInit, so subscribers can start their
 * reporting at that moment. Until then, LogAppEvent drops every event. LogAppEvent turns its tuple
 * parameters into a dictionary and a debug log line before raising the event. The nested Event and
 * Parameter classes hold the name and key strings that callers pass in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ETModel;
using UnityEngine;

namespace ETModel
{
	public class AnalyserMgr : NeeManager {
		/// <summary>
		/// 用于进行自动化上报 启用时需额外设置; setting it to true raises onInit.
		/// </summary>
		public bool isInited {
			get { return _isInited; }
			set {
				// raise is true only on a false-to-true change. Setting true twice raises onInit
				// once, while setting false and then true again raises it a second time.
				bool raise = value && !_isInited;
				_isInited = value;
				// The new value is stored before handlers run, so a handler that reads isInited
				// already sees true.
				if (raise) onInit?.Invoke();
			}
		}
		private bool _isInited;


		/// <summary>
		/// 具体事件
		/// </summary>
		public event Action<string, float?, Dictionary<string, object>> onLogAppEvent;
		/// <summary>
		/// 初始化时机 播种
		/// </summary>
		public event Action onInit;

		/// <summary>
		/// Reused across LogAppEvent calls and cleared each time, so it only ever holds the text of
		/// the latest call.
		/// </summary>
		private StringBuilder builder;

		/// <summary>
		/// onInit is raised when isInited is set to true, so handlers attached after construction run.
		/// </summary>
		public AnalyserMgr() {
		}
		public void LogAppEvent(string logEvent, float? valueToSum = null, params (string, object)[] pms) {
			// Events logged before isInited is set are dropped, not queued.
			if (!isInited) return;
			if (pms != null && pms.Length > 0) {
				builder = builder ?? new StringBuilder();
				builder.Clear();
				// A new dictionary is made per call, so a handler may keep it. Dictionary.Add
				// throws on a repeated or null key; for example, ("a",1),("a",2) throws before the
				// event is raised.
				var parameters = new Dictionary<string, object>();
				for (int i = 0; i < pms.Length; i++) {
					// For ("a",1),("b",2) the text becomes "\na  :  1\nb  :  2".
					builder.Append("\n" + pms[i].Item1 + "  :  " + pms[i].Item2);
					parameters.Add(pms[i].Item1, pms[i].Item2);
				}
				Log.Debug($"AnalyserMgr:LogAppEvent :\n {builder}");
				onLogAppEvent?.Invoke(logEvent, valueToSum, parameters);
				return;
			}
			Log.Debug("AnalyserMgr:LogAppEvent : " + logEvent);
			// With no parameters, or an empty params array, handlers receive null rather than an
			// empty dictionary, so they must check for null.
			onLogAppEvent?.Invoke(logEvent, valueToSum, null);
		}
		/// <summary>
		/// String constants passed as logEvent. LogAppEvent does not check that a name comes from
		/// here.
		/// </summary>
		public static class Event {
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

		}

		/// <summary>
		/// String constants used as tuple keys in LogAppEvent's params. The trailing notes give the
		/// value type each key expects.
		/// </summary>
		public static class Parameter {
			public const string ContentID = "fb_content_id";
			public const string ContentType = "fb_content_type";
			public const string Currency = "fb_currency"; //　要求string ISO-4217 currency code
			public const string Description = "fb_description";
			public const string MaxRatingValue = "fb_max_rating_value";
			public const string NumItems = "fb_num_items";
			public const string PaymentInfoAvailable = "fb_payment_info_available";
			public const string RegistrationMethod = "fb_registration_method"; // "fb_registration_method"	string	"Facebook"
			public const string SearchString = "fb_search_string";
			public const string Success = "fb_success";
			public const string lvl_Level = "fb_lvl_level";
			public const string Lvl_endState = "fb_end_state"; //string |  "Cleared/Failed";
			public const string Lvl_tier = "fb_player_tier";
			public const string Lvl_tierscore = "fb_player_tier_score";
			public const string Lvl_SinglelevelTimeSection = "fb_level_single_time_section"; // int 单次关卡游玩时长 
			public const string Lvl_SinglelevelTried = "fb_level_single_tried_section"; //单次游玩该关卡的次数
			public const string Lvl_levelTriedTotally = "fb_level_tried_totally";//玩家一共玩过这个关卡的次数
			public const string Lvl_levelPassedTotaly = "fb_level_passed_totally"; //玩家一共通关了该关卡的次数
			public const string Lvl_levelPassPercentSection = "fb_level_pass_percent_section"; //单次关卡通关概率
			public const string Lvl_TotalTimeSection = "fb_total_time_section"; //玩家的游玩时长也是Session时长
			public const string Lvl_isShakeOn = "fb_is_shake_on";  // bool 游戏设置项
			public const string Lvl_isAudioOn = "fb_is_audio_on"; //bool 游戏设置项
			public const string Lvl_isRemoveAds = "fb_is_remove_ads"; // bool 游戏设置项
			public const string lvl_rated = "fb_rated";// int 0/1玩家是否给游戏评分
			public const string Lvl_TotalGameTimeBeforePause = "fb_total_time_before_pause_section"; //截止到时什么时候触发暂停操作从这一局开始游戏到触发暂停，中间底的游玩时长
			public const string Lvl_fps = "fb_fps";// int
			public const string Lvl_pauseTimes = "fb_pause_times"; //int 玩家这一局当中的暂停次数截止到目前为止

			/// <summary>
			///玩家点击rateMyApp的选择
			/// </summary>
			public const string ClickRateMyAppType = "fb_rate_my_app_type";

		}
    }
}
