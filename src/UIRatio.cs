using UnityEngine;
using UnityEngine.UI;

public class UIRatio : MonoBehaviour
{
    [SerializeField] AspectRatioFitter aspectRatioFitter;

    private void OnEnable()
    {
        if (aspectRatioFitter)
        {
            // Uses the inverse of the screen ratio, so 2 becomes 0.5.
            aspectRatioFitter.aspectRatio = (1 / UIManager.screenRatio);
        }        
    }
}
