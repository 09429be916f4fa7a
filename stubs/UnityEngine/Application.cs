// Stand-in for UnityEngine's Application, Screen, Input and the platform/language enums (engine replaced;
// device state is plain and settable by the host program).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hugarian = 18, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public static bool isPlaying => true;
        // Stand-in API: settable platform (Android by default).
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string productName { get; set; } = "Encore";
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            // Unlike Unity's per-platform folder, this path sits next to the PlayerPrefs file and
            // is created whenever it is read.
            get { var p = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)), "persistent"); Directory.CreateDirectory(p); return p; }
        }
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
        public static bool isFocused { get; private set; } = true;
        // Stand-in API: what the code asked for.
        public static bool isPaused { get; private set; }
        public static bool quitRequested { get; private set; }


        // Stand-in API: the host raises application pause/focus; every live MonoBehaviour gets the message.
        public static void SetPause(bool paused) { isPaused = paused; Broadcast("OnApplicationPause", paused); }
        public static void SetFocus(bool focus) { isFocused = focus; Broadcast("OnApplicationFocus", focus); }
        public static void Quit() => Quit(0);
        /// <summary>
        /// Unlike Unity, the process keeps running and exitCode is ignored. Quit here only sends
        /// OnApplicationQuit once and saves PlayerPrefs.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            quitRequested = true;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var mb in EngineLoop.s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.IsLive)
                {
                    if (arg == null) mb.Send(message); else mb.Send(message, arg);
                }
        }

        internal static void ResetState() { isPaused = false; isFocused = true; quitRequested = false; }
    }

    public static class Screen
    {
        static Rect? s_SafeArea;
        // Stand-in API: the size and safe area are settable (1080x1920 by default).
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Rect safeArea { get => s_SafeArea ?? new Rect(0, 0, width, height); set => s_SafeArea = value; }
        public static float dpi { get; set; } = 440;
        internal static void ResetState() { width = 1080; height = 1920; s_SafeArea = null; dpi = 440; }
    }

    // Input is a state the host program sets between frames; Down/Up are true during the next frame.
    public static class Input
    {
        static readonly bool[] s_Held = new bool[3];
        static readonly int[] s_DownFrame = { -1, -1, -1 }, s_UpFrame = { -1, -1, -1 };
        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Held[button] == pressed) return;
            s_Held[button] = pressed;
            if (pressed) s_DownFrame[button] = Time.frameCount + 1; else s_UpFrame[button] = Time.frameCount + 1;
        }

        public static bool GetMouseButtonUp(int button) => s_UpFrame[button] == Time.frameCount;
        // No touch screen here: the pointer is the mouse.
        public static int touchCount => 0;

        internal static void ResetState()
        {
            Array.Clear(s_Held); Array.Fill(s_DownFrame, -1); Array.Fill(s_UpFrame, -1);
            mousePosition = Vector3.zero;
        }
    }
}
