namespace ETModel
{
    /// <summary>
    /// Game log. Debug, Warning and Test print only while useLog is on; errors always print.
    /// </summary>
    public static class Log
    {
        public static bool useLog = true;

        public static void Debug(string msg)
        {
            if (useLog) UnityEngine.Debug.Log(msg);
        }

        public static void Warning(string msg)
        {
            if (useLog) UnityEngine.Debug.LogWarning(msg);
        }

        public static void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }

        /// <summary>
        /// Usable as Log.Test(x) and as x.Test().
        /// </summary>
        public static void Test(this object msg)
        {
            if (useLog) UnityEngine.Debug.Log(msg?.ToString() ?? "null");
        }
    }
}
