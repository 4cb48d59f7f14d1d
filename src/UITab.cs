/*
 * A toggle that shows or hides its panel whenever its state changes, animating through UIAnimation
 * when one is assigned and otherwise switching the panel object on or off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITab : UIToggle
{
    [Header("Options")]
    [SerializeField]
    private UIAnimation animPanel;

    [SerializeField]
    private GameObject panel;

    public override void Start()
    {
        base.Start();
        // Registers OnSelect with the base toggle, so each change of isOn drives the panel.
        OnChangedAction(OnSelect);
    }

    public bool IsSelect
    {
        get => toggle.isOn;
        set
        {
            if (toggle.isOn != value) toggle.isOn = value;
        }
    }

    private void OnSelect(bool isSelected)
    {
        if (animPanel)
        {
            animPanel.timeDelayIn = 0.05f;
            if (isSelected)
                animPanel.Show();
            else animPanel.Hide();
        }
        else panel.SetActive(isSelected);
    }

    private void Reset()
    {
        if (animPanel) animPanel.dontPlayWithParent = true;
    }
}
