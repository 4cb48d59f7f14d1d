/*
 * A UIAnimation popup whose optional show and close buttons are wired to Show and Hide when it
 * wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopup : UIAnimation {
    public Button buttonShow;
    public Button buttonClose;

    public virtual void Awake() {
        if (buttonClose) {
            buttonClose.onClick.AddListener(() => { Hide(); });
        }

        if (buttonShow) {
            buttonShow.onClick.AddListener(() => { Show(); });
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so new popups default
    /// to popup navigation with fade in and fade out.
    /// </summary>
    public virtual void Reset() {
        navigation = NavigationType.Popup;
        animationIn = Type.FadeIn;
        animationOut = Type.FadeOut;
    }
}
