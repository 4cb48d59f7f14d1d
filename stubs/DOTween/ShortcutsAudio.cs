// Stand-in for DOTween's audio shortcuts (DG.Tweening, DOTweenModuleAudio): an AudioSource's volume and pitch.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsAudio
    {
        /// <summary>Tweens volume (kept within 0..1).</summary>
        public static Tweener DOFade(this AudioSource s, float endValue, float duration)
        {
            return DOTween.To(() => s.volume, v => s.volume = v, Mathf.Clamp01(endValue), duration).SetTarget(s);
        }

        public static Tweener DOPitch(this AudioSource s, float endValue, float duration)
        {
            return DOTween.To(() => s.pitch, p => s.pitch = p, endValue, duration).SetTarget(s);
        }
    }
}
