/// <summary>
/// Show/hide state of a UIAnimation (and of UIToast.Status). Hide is another name for IsHide:
/// GameManager compares the toast with IsHide, UIGameOver with Hide, for the same check.
/// </summary>
public enum UIAnimStatus
{
    IsShow,
    IsHide,
    IsAnimation,
    Hide = IsHide,
}
