/// <summary>
/// Show/hide state of a UIAnimation (and of UIToast.Status). Hide is another name for IsHide:
/// GameManager compares the toast with IsHide, UIGameOver with Hide, for the same check. IsHide
/// comes first, so a status never set (UIGift.animStatus at start) reads as hidden.
/// </summary>
public enum UIAnimStatus
{
    IsHide,
    IsShow,
    IsAnimation,
    Hide = IsHide,
}
