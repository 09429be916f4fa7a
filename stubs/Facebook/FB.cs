// Stand-in for the Facebook Unity SDK's FB (namespace Facebook.Unity) (SDK replaced; see README): no network or sign-in.
// Init succeeds at once; app events are recorded in FB.LoggedEvents and printed, one line each, to Console.Out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static readonly List<(string logEvent, float? valueToSum, Dictionary<string, object> parameters)> LoggedEvents =
            new List<(string, float?, Dictionary<string, object>)>();
        public static int ActivateAppCount { get; private set; }
        static FB() { EngineLoop.ResetHooks += () => { IsInitialized = false; ActivateAppCount = 0; LoggedEvents.Clear(); }; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => ActivateAppCount++;

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add((logEvent, valueToSum, parameters == null ? null : new Dictionary<string, object>(parameters)));
            string ps = parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.Out.WriteLine("[FB] " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + ps);
        }
    }
}
