// Stand-in for DG.Tweening.DOVirtual (DOTween): tweens of no object, a value handed to a callback and delayed calls.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Tweens a float from 'from' to 'to', handing each new value to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(() => from, x => onVirtualUpdate?.Invoke(x), to, duration);
        }

        /// <summary>Calls callback after delay seconds (on unscaled time unless ignoreTimeScale is false);
        /// a SetDelay on the answer adds to the wait.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).OnStepComplete(callback).SetUpdate(ignoreTimeScale);
        }
    }
}
