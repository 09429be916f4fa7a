// Stand-in helper (no Unity counterpart): the outside-SDK stand-ins answer their asynchronous calls at the next frame through this queue.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class SdkQueue
    {
        static List<Action> pending = new List<Action>();
        static SdkQueue() { EngineLoop.ResetHooks += () => pending.Clear(); }

        // Runs the action at the start (EarlyUpdate) of the next frame.
        public static void NextFrame(Action action)
        {
            pending.Add(action);
            EngineLoop.EarlyUpdate -= Run;
            EngineLoop.EarlyUpdate += Run;
        }

        static void Run()
        {
            if (pending.Count == 0) return;
            var now = pending;
            pending = new List<Action>();
            foreach (var a in now)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
