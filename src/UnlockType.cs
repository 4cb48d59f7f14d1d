/// <summary>
/// How a stage is unlocked. Stored as a number in the stage list JSON; Default (by the stars of the
/// stage before it) is what GameManager.ReOrderStage gives every stage that is not each fifth one.
/// </summary>
public enum UnlockType
{
    Default = 0,
    VideoAd = 1,
}
