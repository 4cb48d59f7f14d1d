using System;
using System.Collections.Generic;
/// <summary>
/// One control point of a difficulty curve.
/// </summary>
[Serializable]
public class StageLevel
{
    /// <summary>
    /// giá trị tối đa 255, stage phải liên tụt từ đầu đến cuối
    /// </summary>
    public int stage = 1;
    /// <summary>
    /// maxLevel,trapRateMax
    /// giá trị cao nhất trong [stageIndex] giá trị tối đa 255
    /// phản ánh số Lever lớn nhất mà ng chơi có thể đạt trong stage này
    /// đây là stage - status trong bảng Design
    /// </summary>
    public float level = 1;
    public EasingMode easingMode = EasingMode.INOUT;
    public EasingType easingType = EasingType.Sine;
    public StageLevel()
    {
    }
    public StageLevel(int _stage, float _level)
    {
        stage = _stage;
        level = _level;
    }
    public StageLevel(int _stage, float _level, EasingMode _easingMode, EasingType _easingType)
    {
        stage = _stage;
        level = _level;
        easingMode = _easingMode;
        easingType = _easingType;
    }
    public static byte[] convertToList(List<StageLevel> stageLevels)
    {
        // Four bytes per point: stage, level, easing mode, easing type.
        byte[] data = new byte[4 * stageLevels.Count];
        for (int i = 0; i < stageLevels.Count; i++)
        {
            StageLevel s = stageLevels[i];
            // Out-of-range values are clamped on the caller's own object, so the list is changed
            // as a side effect.
            if (s.stage > 255)
            {
                s.stage = 255;
                UILog.LogError("[convertToList] stageLevel.stage > 255");
            }
            if (s.level > 255)
            {
                s.level = 255;
                UILog.LogError("[convertToList] stageLevel.level > 255");
            }
            data[4 * i] = (byte)s.stage;
            // The byte cast drops the fraction, so a level of 12.7 is stored as 12.
            data[4 * i + 1] = (byte)s.level;
            data[4 * i + 2] = (byte)s.easingMode;
            data[4 * i + 3] = (byte)s.easingType;
        }
        return data;
    }
    public static List<StageLevel> convertFromList(byte[] data)
    {
        List<StageLevel> stageLevels = new List<StageLevel>();
        // Data length must be a multiple of 4, or the last partial group reads past the end and
        // throws.
        for (int i = 0; i < data.Length; i += 4)
        {
            StageLevel s = new StageLevel(data[i], data[i + 1], (EasingMode)data[i + 2], (EasingType)data[i + 3]);
            stageLevels.Add(s);
        }
        return stageLevels;
    }
}
