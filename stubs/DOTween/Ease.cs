// Stand-in for DG.Tweening.Ease (DOTween): the easing curves, each computed from its formula.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset = 0, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    internal static class EaseCurve
    {
        /// <summary>The eased value at t (0..1); overshoot is the Back curves' overshoot.</summary>
        public static float Evaluate(Ease ease, float t, float overshoot)
        {
            double x = t, s = overshoot;
            const double P = Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(x * P / 2));
                case Ease.OutSine: return (float)Math.Sin(x * P / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(P * x) - 1) / 2);
                case Ease.InQuad: return In(x, 2);
                case Ease.OutQuad: case Ease.Unset: return Out(x, 2);
                case Ease.InOutQuad: return InOut(x, 2);
                case Ease.InCubic: return In(x, 3);
                case Ease.OutCubic: return Out(x, 3);
                case Ease.InOutCubic: return InOut(x, 3);
                case Ease.InQuart: return In(x, 4);
                case Ease.OutQuart: return Out(x, 4);
                case Ease.InOutQuart: return InOut(x, 4);
                case Ease.InQuint: return In(x, 5);
                case Ease.OutQuint: return Out(x, 5);
                case Ease.InOutQuint: return InOut(x, 5);
                case Ease.InExpo: return x <= 0 ? 0 : (float)Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo: return x >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo:
                    if (x <= 0) return 0;
                    if (x >= 1) return 1;
                    return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (x - 1) * (x - 1)));
                case Ease.InOutCirc:
                    return (float)(x < 0.5
                        ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * x * x))) / 2
                        : (Math.Sqrt(Math.Max(0, 1 - (2 - 2 * x) * (2 - 2 * x))) + 1) / 2);
                case Ease.InElastic:
                    if (x <= 0 || x >= 1) return t;
                    return (float)(-Math.Pow(2, 10 * x - 10) * Math.Sin((10 * x - 10.75) * 2 * P / 3));
                case Ease.OutElastic:
                    if (x <= 0 || x >= 1) return t;
                    return (float)(Math.Pow(2, -10 * x) * Math.Sin((10 * x - 0.75) * 2 * P / 3) + 1);
                case Ease.InOutElastic:
                    if (x <= 0 || x >= 1) return t;
                    double k = Math.Sin((20 * x - 11.125) * 2 * P / 4.5);
                    return (float)(x < 0.5 ? -Math.Pow(2, 20 * x - 10) * k / 2 : Math.Pow(2, -20 * x + 10) * k / 2 + 1);
                case Ease.InBack: return (float)(x * x * ((s + 1) * x - s));
                case Ease.OutBack: { double y = x - 1; return (float)(1 + (s + 1) * y * y * y + s * y * y); }
                case Ease.InOutBack:
                    {
                        double s2 = s * 1.525;
                        return (float)(x < 0.5
                            ? (2 * x) * (2 * x) * ((s2 + 1) * 2 * x - s2) / 2
                            : ((2 * x - 2) * (2 * x - 2) * ((s2 + 1) * (2 * x - 2) + s2) + 2) / 2);
                    }
                case Ease.InBounce: return (float)(1 - OutBounce(1 - x));
                case Ease.OutBounce: return (float)OutBounce(x);
                case Ease.InOutBounce: return (float)(x < 0.5 ? (1 - OutBounce(1 - 2 * x)) / 2 : (1 + OutBounce(2 * x - 1)) / 2);
                default: return t;
            }
        }

        private static float In(double x, int p) { return (float)Math.Pow(x, p); }
        private static float Out(double x, int p) { return (float)(1 - Math.Pow(1 - x, p)); }
        private static float InOut(double x, int p) { return (float)(x < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(x, p) : 1 - Math.Pow(2 - 2 * x, p) / 2); }

        private static double OutBounce(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
            if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
            x -= 2.625 / d;
            return n * x * x + 0.984375;
        }
    }
}
