using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Sirenix.OdinInspector;

namespace ETModel
{
    public class Sdk_FacebookMgr : NeeManager
    {

        AnalyserMgr mgr;

        /// <summary>
        /// AnalyserMgr has to be registered with Game before construction, because mgr is used
        /// without a null check.
        /// </summary>
        public Sdk_FacebookMgr()
        {
            mgr = Game.GetMgr<AnalyserMgr>();
            mgr.onInit += OnInit;
            mgr.onLogAppEvent += OnLogAppEvent;
        }

        public override void Dispose()
        {
            base.Dispose();
            mgr.onInit -= OnInit;
            mgr.onLogAppEvent -= OnLogAppEvent;
        }

        void OnLogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            "Todo".Test();
        }

        void OnInit()
        {
            "Todo".Test();
        }

    }

}
