// Stand-in for DOTween's UI shortcuts (DG.Tweening, DOTweenModuleUI): fades and colours of Graphic
// (Image, Text...) and CanvasGroup, and Text.DOText revealing a new text letter by letter.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.To(() => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, endValue, duration).SetTarget(g);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return DOTween.To(() => g.color, c => g.color = c, endValue, duration).SetTarget(g);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.To(() => g.alpha, a => g.alpha = a, endValue, duration).SetTarget(g);
        }

        /// <summary>Shows endValue letter by letter over the old text; with a scramble mode the letters not yet
        /// shown are random characters of that set, otherwise the old text's tail. Rich-text tags are not treated apart.</summary>
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            endValue = endValue ?? "";
            string start = "";
            string chars = ScrambleChars(scrambleMode, scrambleChars);
            var t = new Tweener(duration) { target = text };
            t.startup = () => start = text.text ?? "";
            t.apply = x =>
            {
                int shown = Mathf.Clamp((int)System.Math.Round(endValue.Length * Mathf.Clamp01(x)), 0, endValue.Length);
                string rest;
                if (chars != null)
                {
                    var sb = new System.Text.StringBuilder();
                    for (int i = shown; i < endValue.Length; i++) sb.Append(chars[scramble.Next(chars.Length)]);
                    rest = sb.ToString();
                }
                else
                {
                    // the old text's tail, shrinking or growing towards the new length
                    int length = (int)System.Math.Round(start.Length + (endValue.Length - start.Length) * Mathf.Clamp01(x));
                    rest = start.Length > shown && length > shown ? start.Substring(shown, System.Math.Min(start.Length, length) - shown) : "";
                }
                text.text = endValue.Substring(0, shown) + rest;
            };
            return t;
        }

        private static readonly System.Random scramble = new System.Random(7);

        private static string ScrambleChars(ScrambleMode mode, string custom)
        {
            const string upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ", lower = "abcdefghijklmnopqrstuvwxyz", digits = "0123456789";
            switch (mode)
            {
                case ScrambleMode.All: return upper + lower + digits;
                case ScrambleMode.Uppercase: return upper;
                case ScrambleMode.Lowercase: return lower;
                case ScrambleMode.Numerals: return digits;
                case ScrambleMode.Custom: return string.IsNullOrEmpty(custom) ? null : custom;
                default: return null;
            }
        }
    }
}
