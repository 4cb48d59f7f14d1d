/// <summary>
/// Kind of the toast UIToast shows (UIToast.toastType), one per UIToast.Show* method.
/// GameManager names it at top level (ToastType.Loading) and UIGameOver as
/// UIToast.ToastType.Loading; both must mean this one enum.
/// </summary>
public enum ToastType
{
    None,
    Loading,
    Notice,
    Error,
    Unlock,
}
