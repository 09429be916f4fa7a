// Stand-in for UniTask v1's player-loop runner: per-timing work lists driven by UnityEngine.EngineLoop (engine replaced; see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Async.Internal
{
    // Items run once per frame at their timing; an item returning false is removed. Items added while a run is
    // in progress start on the next frame. Shared by the UniRx and Addressables stand-ins.
    internal sealed class LoopRunner
    {
        public static readonly LoopRunner Update = new LoopRunner(), PreLateUpdate = new LoopRunner();
        readonly List<Func<bool>> active = new List<Func<bool>>(), pending = new List<Func<bool>>();

        static LoopRunner()
        {
            EngineLoop.EarlyUpdate += Update.Run;
            EngineLoop.AfterUpdate += PreLateUpdate.Run;
            EngineLoop.ResetHooks += () => { Update.Clear(); PreLateUpdate.Clear(); };
        }

        public static LoopRunner Get(PlayerLoopTiming timing) => timing == PlayerLoopTiming.PreLateUpdate ? PreLateUpdate : Update;

        public void Add(Func<bool> item) => pending.Add(item);

        void Clear() { active.Clear(); pending.Clear(); }

        void Run()
        {
            active.AddRange(pending);
            pending.Clear();
            int n = active.Count, j = 0;
            for (int i = 0; i < n && i < active.Count; i++)
            {
                var item = active[i];
                bool keep;
                try { keep = item(); }
                catch (Exception e) { Debug.LogException(e); keep = false; }
                if (keep && j < active.Count) active[j++] = item;
            }
            if (active.Count >= n) active.RemoveRange(j, n - j);
        }
    }
}
