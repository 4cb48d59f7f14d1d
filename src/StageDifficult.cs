using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class StageDifficult
{
    public List<StageLevel> stageLevels;

    /// <summary>
    /// Đầu vào là một mảng StageLevel
    /// Đầu ra là một mảng độ khó của từng stage, vị chí đầu tiên của mảng là Haft 
    /// </summary>
    /// <param name="_stageLevels"></param>
    /// <returns></returns>
    public static float[] processStageLevel(List<StageLevel> _stageLevels)
    {
        // Points must be non-empty and ordered by ascending stage. The result length is the last
        // stage + 1. Stages before the first point stay 0.
        int lastIndex = _stageLevels[_stageLevels.Count - 1].stage;
        float[] difficultOfStage = new float[lastIndex + 1];
        // A single point starts no segment, so its level is written here.
        difficultOfStage[lastIndex] = _stageLevels[_stageLevels.Count - 1].level;
        // Each point's easing shapes the segment to the next point. Shared endpoints are written
        // twice with the same level.
        for (int i = 0; i < _stageLevels.Count - 1; i++)
        {
            processSegment(difficultOfStage, _stageLevels[i], _stageLevels[i + 1], _stageLevels[i].easingMode, _stageLevels[i].easingType);
        }

        return difficultOfStage;
    }
    /// <summary>
    /// xử lý giá trị difficultOfStage theo kiểu Easing
    /// </summary>
    private static void processSegment(float[] difficultStage, StageLevel p1, StageLevel p2, EasingMode easingMode, EasingType easingType)
    {
        int indexStart = p1.stage;
        // For stages 2 and 5, count is 4 and stepLoop is 1/3, so stages 3 and 4 get eased values
        // at t = 1/3 and t = 2/3.
        int count = p2.stage - indexStart + 1;

        // Equal stages make count 1. The float division gives infinity without throwing, the loop
        // does not run, and p2's level wins.
        float stepLoop = 1f / (count - 1);

        difficultStage[p1.stage] = p1.level;
        difficultStage[p2.stage] = p2.level;
        for (int i = 1; i <= count - 2; i++)
        {
            float step = Easing.GetEasedStep(stepLoop * i, easingMode, easingType);
            float valueInSegment = p1.level + step * (p2.level - p1.level);
            difficultStage[indexStart + i] = valueInSegment;
        }
    }

    /// <summary>
    /// Lưu danh sách StageLevel thành file json trong PersistentDataPath
    /// </summary>
    /// <param name="_stageLevels"></param>
    /// <param name="folderName"></param>
    /// <param name="fileName"></param>
    public static void saveToJson(List<StageLevel> _stageLevels, string folderName, string fileName)
    {
        if (_stageLevels == null || _stageLevels.Count == 0)
        {
            Debug.LogWarning("_stageLevels == null || _stageLevels.Length == 0");
            return;
        }
        if (Directory.Exists(Application.persistentDataPath + "/" + folderName) == false)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + folderName);
        }
        // Any name containing ".json" anywhere is left unchanged.
        if (fileName.Contains(".json") == false)
        {
            fileName += ".json";
        }
        string path = Application.persistentDataPath + "/" + folderName + "/" + fileName;

        StageDifficult _StageDifficult = new StageDifficult() { stageLevels = _stageLevels};
        string jsonString = JsonUtility.ToJson(_StageDifficult, true);
        // Overwrites an existing file without asking.
        File.WriteAllText(path, jsonString);
        Debug.Log("saveToJson " + path);
    }
    /// <param name="fileName"></param>
    /// <param name="isFromResource">nếu là true filename chỉ chứa cái tên, nếu false filename phải chứa dường dẫn</param>
    /// <returns></returns>
    public static List<StageLevel> loadFromJson(string fileName, bool isFromResource)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            Debug.LogWarning("Filename is NULL!");
            return null;
        }

        string jsonString = "";
        if (isFromResource)
        {
            if (fileName.Contains(".json"))
            {
                // Resources.Load takes the name without an extension. Replace removes every
                // ".json" occurrence, not only a trailing one.
                fileName = fileName.Replace(".json", "");
            }
            TextAsset targetFile = Resources.Load<TextAsset>(fileName);
            if (targetFile == null)
            {
                Debug.LogWarning("Resources: " + fileName + " is NULL");
                return null;
            }

            jsonString = targetFile.text;
        }
        else
        {
            if (fileName.Contains(".json") == false)
            {
                fileName += ".json";
            }
            // There is no folder parameter here, so a file saved under a folder must be loaded
            // with "folder/name".
            string path = Application.persistentDataPath + "/" + fileName;
            if (System.IO.File.Exists(path) == false)
            {
                Debug.LogWarning("File not found: " + path);
                return null;
            }
            jsonString = System.IO.File.ReadAllText(path);
        }
        // Malformed JSON throws rather than returning null.
        StageDifficult _stageDifficult = JsonUtility.FromJson<StageDifficult>(jsonString);
        return _stageDifficult.stageLevels;
    }
}
