/*
 * Forwards show and hide requests, with their tween callbacks, to the serialized UIAnimation.
 */
using DG.Tweening;
using UnityEngine;

public class UIMenuInGame : MonoBehaviour {
    [SerializeField] private UIAnimation anim;
    
    public void Show(TweenCallback onStart = null, TweenCallback onDone = null) {
        anim.Show(onStart, onDone);
    }

    public void Hide(TweenCallback onDone = null) {
        anim.Hide(onDone);
    }
}
