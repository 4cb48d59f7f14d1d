using System.Collections.Generic;
using UnityEngine;

public static class LevelManager
{
    /// <summary>
    /// Được gọi duy nhất bằng đối tượng GameLevelManager ở hàm Awake khi game start
    /// </summary>
    /// <param name="datas"></param>
    public static void Set(byte[] datas, LevelType type)
    {
        // Empty or null data is ignored, leaving whatever was set before.
        if (datas == null || datas.Length == 0)
        {
            Debug.Log("data is empty...");
            return;
        }
        Set(StageLevel.convertFromList(datas), type);
    }
    /// <summary>
    /// Được gọi duy nhất bằng đối tượng GameLevelManager ở hàm Awake khi game start
    /// </summary>
    /// <param name="stages"></param>
    public static void Set(List<StageLevel> stages, LevelType type)
    {
        StageLevelManager.Set(stages, type);
    }

    /// <summary>
    /// level: dùng giá trị stage và Level hiện tại mặc định nếu truyền vào số ngoài Stage hiện tại trả về 0
    /// </summary>
    /// <returns></returns>
    public static List<float> GetTrapDistribution(int stageIndex, int trapIndex)
    {
        List<int> listTrap = StageLevelManager.getDesignLevel().getListTrapOfStage(stageIndex); //Lay ra bang Design

        // trapIndex is 1-based and must be at least 1; 0 gives index -1 and throws. Too large is
        // clamped: trapIndex 5 with 3 entries uses index 2.
        int indexTrap = trapIndex - 1; //Lay ra moc trap hien tai
        if (indexTrap >= listTrap.Count)
        {
            indexTrap = listTrap.Count - 1;
            UILog.LogError("[GetTrapDistribution] trapIndex out of index in listTrap");
        }

        int stageProcessIndex = listTrap[indexTrap];
        return StageLevelManager.getProcessLevel().getValuesDistribution(stageProcessIndex); //Tinh ra phan bo cua Bang Process
    }
    public static float GetValue(LevelType type, int stageIndex, float min, float max)
    {
        return StageLevelManager.getValueByStage(stageIndex, min, max, type);
    }
}
