// Stand-in for DOTween's render shortcuts (DG.Tweening, DOTweenModuleSprite and the Camera shortcuts):
// colour and fade of a SpriteRenderer, a Camera's background colour.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsRender
    {
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            return DOTween.To(() => r.color, c => r.color = c, endValue, duration).SetTarget(r);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return DOTween.To(() => r.color.a, a => { Color c = r.color; c.a = a; r.color = c; }, endValue, duration).SetTarget(r);
        }

        /// <summary>Tweens the camera's backgroundColor.</summary>
        public static Tweener DOColor(this Camera cam, Color endValue, float duration)
        {
            return DOTween.To(() => cam.backgroundColor, c => cam.backgroundColor = c, endValue, duration).SetTarget(cam);
        }
    }
}
