using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Local player state, including a copy of the config and per-user stage progress.
/// </summary>
[Serializable]
public class UserData : PlayerBase
{
    public int lives;
    public int session;
    public int liveCountDown;
    public float latencyUser;
    public int totalStars
    {
        get
        {
            // A null list yields 0 rather than throwing.
            if (stages != null)
            {
                return stages.Sum(x => x.stars);
            }
            return 0;
        }
    }

    public int totalStagesUnlocked
    {
        get
        {
            if (stages != null)
            {
                // Both conditions are needed: unlock must be 1, and any temporary lock time must
                // already be in the past.
                return stages.Count(x => x.unlock == 1 && x.unlockTemp < DateTime.Now.Ticks);
            }
            return 0;
        }
    }

    public string ABTesting
    {
        get
        {
            if (string.IsNullOrEmpty(abTesting))
            {
                // Range(0, 3) excludes 3, giving A, B or C with equal chance. The pick is stored,
                // so later reads return the same group.
                int ramdomAB = UnityEngine.Random.Range(0, 3);
                if(ramdomAB == 0)
                {
                    abTesting = "A";
                }
                else if (ramdomAB == 1)
                {
                    abTesting = "B";
                }
                else
                {
                    abTesting = "C";
                }
            }
            return abTesting;
        }
        set
        {
            if (value != abTesting)
            {
                abTesting = value;
            }
        }
    }

    //Time
    public string updateTime = new System.DateTime(1999, 1, 1).ToString();
    /// <summary>
    /// Set when the object is constructed; loaded data replaces it.
    /// </summary>
    public string fistTimeOpen = DateTime.Now.ToString();

    //Game Setting
    public GameConfig gameConfig = new GameConfig();

    //Data Main cua game
    //stages là mảng Track (Danh sách bài hát) mỗi user sẻ có riêng 1 tiến trình
    public List<Stage> stages = new List<Stage>();

    private string abTesting;
}

[Serializable]
public class PlayerOnCloud : PlayerBase
{
    /// <summary>
    /// Uses StageBase rather than Stage, so only id, stars, score and process travel to the cloud.
    /// </summary>
    public List<StageBase> stages = new List<StageBase>();

}

[Serializable]
public class PlayerBase
{
    //Main
    public string id;
    public string lastPlayStage;
    public string email;
    public string name;

    //Static
    //Coin in game
    public long totalCoin;
    /// <summary>
    /// Tổng số phát
    /// </summary>
    public long totalPlay;
    /// <summary>
    /// Tổng thời gian chơ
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
    //Rated
    public bool isRated;
    public int versionInstall;
    public int versionCurrent;
    public int isRemovedAds;
    public bool isUnLimitedPass;
    /// <summary>
    /// userData.liveInfinity được tính bằng ticks, update lại nhaajm giây mỗi 1 phút tương ứng 60 trong mili giây
    /// </summary>
    public long liveInfinityCountDown;
}
