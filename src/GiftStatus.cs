/// <summary>
/// Whether a gift can be claimed now (Gift.status).
/// </summary>
public enum GiftStatus
{
    CanClamp,
    NotTime,
}
