/// <summary>
/// Reward of a gift or notification. Stored as a number in PlayerPrefs ("rewardType"), so
/// append new values rather than reorder.
/// </summary>
public enum RewardType
{
    Null = 0,
    Live = 1,
    LiveInfinite = 2,
    Diamond = 3,
}
