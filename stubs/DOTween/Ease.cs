// Stand-in for DG.Tweening.Ease (DOTween): the easing curves the game sets, each computed from its formula.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset = 0, Linear, OutQuad, InQuart
    }

    internal static class EaseCurve
    {
        /// <summary>The eased value at t (0..1); Unset eases as OutQuad, DOTween's default.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return (float)Math.Pow(t, 4);
                default: return (float)(1 - Math.Pow(1 - t, 2));
            }
        }
    }
}
