using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A Slider whose value is read and written scaled: ScaleValue = slider value * scale.
/// </summary>
[RequireComponent(typeof(Slider))]
public class UISlider : MonoBehaviour
{
    [SerializeField] private float scale = 1f;

    private Slider _slider;

    private Slider slider
    {
        get
        {
            if (!_slider) _slider = GetComponent<Slider>();
            return _slider;
        }
    }

    public float ScaleValue
    {
        get { return slider.value * scale; }
        set { slider.value = scale != 0 ? value / scale : value; }
    }

    /// <summary>action runs on every change with the new scaled value.</summary>
    public void OnChangedAction(UnityAction<float> action)
    {
        slider.onValueChanged.AddListener(v => action(v * scale));
    }
}
