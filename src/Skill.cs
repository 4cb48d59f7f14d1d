using System;

/// <summary>
/// value is a fraction where 1 means 100%, with a default of 1%.
/// </summary>
[Serializable]
public class Skill : SkillBase
{
    /// <summary>
    /// giá tiền để upgrade
    /// </summary>
    public int price;
    /// <summary>
    /// Level nếu cần mỗi level upgrade giảm price
    /// </summary>
    public int starToUnlock = 0;
    /// <summary>
    /// giá trị theo % 0==0%,1==100%
    /// </summary>
    public float value = 0.01f;
    public bool isPublished = true;
}

[Serializable]
public class SkillBase: ItemBase
{
}
