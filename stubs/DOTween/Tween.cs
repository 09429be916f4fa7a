// Stand-in for DOTween's Tween/Tweener, the DOTween static class and the tween settings (DG.Tweening); tweens run on UnityEngine.EngineLoop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Started at its first step (the start value is read then); advanced at each frame's
    // EngineLoop.AfterUpdate by Time.deltaTime; OnUpdate after each step, OnComplete once at the end, then killed.
    // A tween whose target is a destroyed UnityEngine.Object stops.
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal bool active = true;
        bool started;
        double elapsed;

        public bool IsActive() => active;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete)
            {
                if (!started) { started = true; Startup(); }
                Apply(1f, true);
                active = false;
                onComplete?.Invoke();
            }
            active = false;
        }

        internal abstract void Startup();
        internal abstract void Apply(float eased, bool end);

        internal bool Step(float dt)
        {
            if (!active) return false;
            if (target is UnityEngine.Object o && o == null) { active = false; return false; }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            bool end = duration <= 0 || elapsed + 1e-5 >= duration;
            Apply(end ? 1f : EaseCurves.Evaluate(ease, (float)(elapsed / duration)), end);
            onUpdate?.Invoke();
            if (!active) return false;
            if (!end) return true;
            active = false;
            onComplete?.Invoke();
            return false;
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>
    /// DOTween's TweenerCore is public, lives in DG.Tweening.Core and takes three type arguments;
    /// this one is internal with a single value type, so game code can hold these tweens only as
    /// Tweener.
    /// </summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        public TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp;
            TweenManager.Add(this);
        }

        internal override void Startup() => startValue = getter();
        internal override void Apply(float eased, bool end) => setter(end ? endValue : lerp(startValue, endValue, eased));
    }

    internal static class TweenManager
    {
        static readonly List<Tween> active = new List<Tween>(), pending = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.AfterUpdate += Update;
            EngineLoop.ResetHooks += () => { foreach (var t in active) t.active = false; foreach (var t in pending) t.active = false; active.Clear(); pending.Clear(); };
        }

        public static void Add(Tween t) => pending.Add(t);

        static void Update()
        {
            active.AddRange(pending);
            pending.Clear();
            float dt = Time.deltaTime;
            int n = active.Count, j = 0;
            for (int i = 0; i < n && i < active.Count; i++)
            {
                var t = active[i];
                bool keep;
                try { keep = t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); t.active = false; keep = false; }
                if (keep && j < active.Count) active[j++] = t;
            }
            if (active.Count >= n) active.RemoveRange(j, n - j);
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        // Spherical interpolation along the shorter arc, unclamped so overshooting eases rotate past the end.
        internal static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            float sign = 1f;
            if (dot < 0) { dot = -dot; sign = -1f; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - t; wb = t; }
            else
            {
                double theta = Math.Acos(Math.Min(dot, 1)), sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin; wb = Math.Sin(t * theta) / sin;
            }
            wb *= sign;
            double x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            double len = Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion((float)(x / len), (float)(y / len), (float)(z / len), (float)(w / len));
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(null, getter, setter, endValue, duration, TweenManager.Lerp);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color>(null, getter, setter, endValue, duration, TweenManager.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
