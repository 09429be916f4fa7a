// Stand-in for DOTween's Ease enum and easing curves (DG.Tweening); values in the library's order, curves written from the standard formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        /// <summary>
        /// DOTween's enum also has INTERNAL_Zero and INTERNAL_Custom after InOutFlash, which this
        /// stub lacks.
        /// </summary>
        Flash, InFlash, OutFlash, InOutFlash
    }

    internal static class EaseCurves
    {
        /// <summary>
        /// Fixed here, whereas DOTween passes each tween's overshoot or amplitude and period into
        /// Back, Elastic and Flash, with 1.70158 only as the default overshoot.
        /// </summary>
        const double Overshoot = 1.70158, Pi = Math.PI;

        // Maps t in [0,1] to the eased progress; every curve gives 0 at 0 and 1 at 1 (Back and Elastic overshoot between).
        public static float Evaluate(Ease ease, float time)
        {
            double t = time;
            switch (ease)
            {
                case Ease.Linear: return time;
                case Ease.InSine: return (float)(1 - Math.Cos(t * Pi / 2));
                case Ease.OutSine: return (float)Math.Sin(t * Pi / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Pi * t) - 1) / 2);
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return (float)(t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2);
                case Ease.InElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(-Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Pi / 3)));
                case Ease.OutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Pi / 3)) + 1);
                case Ease.InOutElastic:
                    if (t <= 0 || t >= 1) return (float)Math.Round(t);
                    double s = Math.Sin((20 * t - 11.125) * (2 * Pi / 4.5));
                    return (float)(t < 0.5 ? -(Math.Pow(2, 20 * t - 10) * s) / 2 : Math.Pow(2, -20 * t + 10) * s / 2 + 1);
                case Ease.InBack: return (float)((Overshoot + 1) * t * t * t - Overshoot * t * t);
                case Ease.OutBack: return (float)(1 + (Overshoot + 1) * Math.Pow(t - 1, 3) + Overshoot * Math.Pow(t - 1, 2));
                case Ease.InOutBack:
                    const double c = Overshoot * 1.525;
                    return (float)(t < 0.5
                        ? Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c) / 2
                        : (Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2);
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5 ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                // Flash: the value runs to the end, back to the start and to the end again (a triangle wave);
                // In/Out/InOut spend that flashing slow at the start, at the end, or both.
                case Ease.Flash: return Flash(t);
                case Ease.InFlash: return Flash(t * t);
                case Ease.OutFlash: return Flash(1 - (1 - t) * (1 - t));
                case Ease.InOutFlash: return Flash(InOut(t, 2));
                default: return Out(t, 2); // Unset and OutQuad: DOTween's default ease
            }
        }

        static float In(double t, int p) => (float)Math.Pow(t, p);
        static float Out(double t, int p) => (float)(1 - Math.Pow(1 - t, p));
        static float InOut(double t, int p) => (float)(t < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(t, p) : 1 - Math.Pow(-2 * t + 2, p) / 2);

        static float Bounce(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return (float)(n * t * t);
            if (t < 2 / d) { t -= 1.5 / d; return (float)(n * t * t + 0.75); }
            if (t < 2.5 / d) { t -= 2.25 / d; return (float)(n * t * t + 0.9375); }
            t -= 2.625 / d;
            return (float)(n * t * t + 0.984375);
        }

        static float Flash(double t)
        {
            double s = Math.Min(Math.Max(t, 0), 1) * 3;
            int seg = Math.Min((int)s, 2);
            double f = s - seg;
            return (float)(seg == 1 ? 1 - f : f);
        }
    }
}
