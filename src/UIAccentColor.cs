/*
 * Awake fills unset references from components on the same GameObject, and Start registers the
 * text without a gradient and the image with any gradient in ColorHelper, which skips null ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAccentColor : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Image image;
    [SerializeField, Range(0, 255)] private int alpha = 200;
    [SerializeField] private UIGradient gradient;

    void Awake()
    {
        if(text == null) text = GetComponent<Text>();
        if(image == null) image = GetComponent<Image>();
        if(gradient == null) gradient = GetComponent<UIGradient>();
    }

    void Start()
    {
        ColorHelper.Add(text, alpha, null);
        ColorHelper.Add(image, alpha, gradient);
    }
}
