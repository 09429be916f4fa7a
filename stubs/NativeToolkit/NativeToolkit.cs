// Stand-in for the NativeToolkit plugin (global namespace) (device replaced; see README): native pop-ups are recorded and
// printed; the rate pop-up's answer comes only through NativeToolkit.AnswerRate, which the example or a test calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeToolkit
{
    public static readonly List<string> Alerts = new List<string>();
    public static readonly List<string> RateRequests = new List<string>();
    static Action<string> rateCallback;
    static NativeToolkit() { EngineLoop.ResetHooks += () => { Alerts.Clear(); RateRequests.Clear(); rateCallback = null; }; }

    public static void ShowAlert(string title, string message, Action<bool> callback = null, string btnText = "OK")
    {
        Alerts.Add(title + ": " + message);
        Console.Out.WriteLine("[NativeToolkit] alert \"" + title + "\" \"" + message + "\" [" + btnText + "]");
    }

    public static void RateApp(string title, string message, string positiveBtnText, string neutralBtnText,
        string negativeBtnText, string appleId, Action<string> callback)
    {
        RateRequests.Add(title + ": " + message);
        rateCallback = callback;
        Console.Out.WriteLine("[NativeToolkit] rate \"" + title + "\" \"" + message + "\" [" + positiveBtnText + " | " + neutralBtnText + " | " + negativeBtnText + "]");
    }

    // Stand-in API: the player's answer to the open rate pop-up (the game reads "0" never, "1" later, "2" rated).
    public static bool AnswerRate(string answer)
    {
        var cb = rateCallback;
        rateCallback = null;
        cb?.Invoke(answer);
        return cb != null;
    }
}
