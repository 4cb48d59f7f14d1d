/*
 * Each time this object is enabled, switches the target off and then on again, using two DOTween
 * timed calls.
 */
using DG.Tweening;
using UnityEngine;

public class UIActiveDelay : MonoBehaviour
{
    [SerializeField]
    private float delayActive = 0.05f;
    [SerializeField]
    private GameObject target;

    void OnEnable()
    {
        if(target != null)
        {
            DOVirtual.DelayedCall(delayActive, new TweenCallback(()=> 
            {
                target.SetActive(false);
            }));
            // SetDelay adds a second wait, so with the default 0.05 the target turns back on at
            // about 0.1 seconds, after it was turned off.
            DOVirtual.DelayedCall(delayActive, new TweenCallback(()=> 
            {
                target.SetActive(true);
            } )).SetDelay(delayActive);
        }
    }
}
