using System;
using System.Collections.Generic;

[Serializable]
public class TracksData
{
    public List<Stage> tracks = new List<Stage>();
}

[Serializable]
public class Stage : Track
{
    /// <summary>
    /// Each read builds a new instance, so two reads never compare equal by reference.
    /// </summary>
    public static Stage ComingSoon => new Stage()
    {
        index = 9999,
        name = "ComingSoon",
    };
    /// <summary>
    /// số sao
    /// </summary>
    public int stars;
    public long score;
    /// <summary>
    /// 0.0f - 1.0f
    /// </summary>
    public int process;
    public int accurate;
    
    //Static
    /// <summary>
    /// Tổng số phát
    /// </summary>
    public long totalPlay;
    /// <summary>
    /// Tổng số lần chơi lại
    /// </summary>
    public long totalRestart;
    /// <summary>
    /// Tổng số lần reborn
    /// </summary>
    public long totalReborn;
    /// <summary>
    /// Tổng số lần fail
    /// </summary>
    public long totalFail;
    /// <summary>
    /// Tổng số lần vượt qua
    /// </summary>
    public long totalPass;
    /// <summary>
    /// Tổng số lần hoàn thành
    /// </summary>
    public long totalComplete;
    /// <summary>
    /// Tổng thời gian chơi
    /// </summary>
    public float totalTimePlay;
    /// <summary>
    /// Tổng số lần show quảng cáo xen kẻ
    /// </summary>
    public long totalAdInterstitial;
    /// <summary>
    /// Tổng số lần show quảng cáo có thưởng
    /// </summary>
    public long totalAdRewarded;
    public float gameLevel;

    /// <summary>
    /// Copies only id, names and the two single URLs. Progress, stats, the URL lists and unlock
    /// state come back as defaults.
    /// </summary>
    public static Stage Clone(Stage s)
    {
        return new Stage
        {
            id = s.id,
            name = s.name, 
            nameSub = s.nameSub, 
            urlAudio = s.urlAudio, 
            urlMidi = s.urlMidi
        };
    }
}

/// <summary>
/// A cloud-side subset of Stage holding only the progress fields.
/// </summary>
[Serializable]
public class StageBase
{
    public string id = "";
    /// <summary>
    /// số sao
    /// </summary>
    public int stars;
    public long score;
    /// <summary>
    /// 0.0f - 1.0f
    /// </summary>
    public int process;
}
