/*
 * Builds Chinese and English string tables from the StringLocalizationConfig entries in Awake and
 * serves text for the current language. ChangeLanguage folds every Chinese variant into Chinese
 * and everything else into English. It raises onChangeLanguage only when the result differs from
 * the current language. Lookups go either by numeric id or by a string key that is mapped to an id
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ETModel
{
    public class LocalizeMgr : MonoMgr<LocalizeMgr>
    {
        public SystemLanguage currentLang;
        public Action onChangeLanguage;

		public Dictionary<int, Dictionary<uint, string>> locals;
        public Dictionary<string, uint> keyIdPairs;
        protected override void Awake()
        {
            base.Awake();
            locals = new Dictionary<int, Dictionary<uint, string>>();
            locals.Add((int)SystemLanguage.Chinese, new Dictionary<uint, string>());
            locals.Add((int)SystemLanguage.English, new Dictionary<uint, string>());
            keyIdPairs = new Dictionary<string, uint>();
            // ConfigMgr must have loaded this table first, since GetAll throws if it has not.
            // Dictionary.Add throws on a repeated key or keyID.
            foreach (var item in Game.GetMgr<ConfigMgr>().GetAll<ETModel.Common.StringLocalizationConfig>())
            {
                keyIdPairs.Add(item.key, item.keyID);
                locals[(int)SystemLanguage.Chinese].Add(item.keyID, item.cn);
                locals[(int)SystemLanguage.English].Add(item.keyID, item.en);
            }
        }



		void Start() {

		}

		void Update() {

		}
        public void SetDefualtLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    ChangeLanguage(SystemLanguage.Chinese);
                    break;
                default:
                    ChangeLanguage(SystemLanguage.English);
                    break;
            }
        }
        public void SetEnLanguage()
        {
            ChangeLanguage(SystemLanguage.English);
        }
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="local"></param>
        public void ChangeLanguage(SystemLanguage local)
        {
            switch (local)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    local = SystemLanguage.Chinese;
                    break;
                default:
                    local = SystemLanguage.English;
                    break;
            }
            // Calling again with the same folded language, such as ChineseTraditional while
            // Chinese is current, raises nothing.
            if (local != currentLang)
            {
                currentLang = local;

				onChangeLanguage?.Invoke();
            }
		}
		public string GetByKey(uint keyId) {
			// locals holds only Chinese and English, so the indexer throws KeyNotFoundException if
			// currentLang holds any other language.
			if (locals[(int)currentLang].TryGetValue(keyId, out string value)) {
				return value;
			}
            // A missing id yields the fixed text "Not found" instead of an exception.
            return "Not found";
		}
		public string GetByKey(string key) {
			if (keyIdPairs.TryGetValue(key, out uint keyId) &&
				locals[(int)currentLang].TryGetValue(keyId, out string value)) {
				return value;
			}
            return "Not found";
		}
	}
}
