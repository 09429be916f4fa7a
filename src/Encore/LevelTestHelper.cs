/*
 * Holds inspector switches and values for level testing and is published as the static instance in
 * Awake. Awake raises maxBig and feverTime to their slider minimums and turns logging off when
 * isObs was set. It then forces isLevelTesting and isObs to false, so any reader after Awake, such
 * as LwrpSet.OnFps, sees both flags as false.
 */
using UnityEngine;

namespace ETModel.Encore
{
    public class LevelTestHelper : NeeMono
    {
        public static LevelTestHelper instance;
        public ETModel.Common.Utls.LevelConfig_ConfigSO cfg;
        [Header("配置")]
        public bool isLevelTesting;
        public bool isObs;
        public bool isObsShowFever;
        public bool isNoUIMode;
        [Range(1.2f,5f)]
        public float maxBig;
        
        [Range(2f,8f)]
        public float feverTime;
        
        
        public string frag_1;
        public string frag_2;
        public string frag_3;
        public string frag_4;
        public string frag_5;
        public string frag_6;
        public int a按下u变成多少关=1;

        protected void Awake()
        {
            instance = this;
            // Range only limits the inspector slider, so a stored value below it is raised here: a
            // maxBig of 0 becomes 1.2, and a feverTime of 0 becomes 2.
            maxBig = Mathf.Max(1.2f, maxBig);
            feverTime = Mathf.Max(2f, feverTime);
            if (isObs) { Log.useLog = false; }
            isLevelTesting = false;
            isObs = false;

        }

        private void OnValidate()
        {
            // Writes each frag field into the first config of the asset as a one-element array on
            // every inspector edit, once cfg is set and has at least one entry.
            if (cfg == null || cfg.configs.Count == 0)
                return;
            var item = cfg.configs[0];
            item.fragment_1 = new string[]{frag_1};
            item.fragment_2 = new string[]{frag_2};
            item.fragment_3 = new string[]{frag_3};
            item.fragment_4 = new string[]{frag_4};
            item.fragment_5 = new string[]{frag_5};
            item.fragment_6 = new string[]{frag_6};
        }

    }
}
