/*
 * Persisted game settings that extend RemoteConfig with config-check timing, life rewards, unlock
 * thresholds and a start delay.
 */
using System;

[Serializable]
public class GameConfig: RemoteConfig
{
    /// <summary>
    /// DateTime.ToString uses the current culture, so this default text depends on the device
    /// locale.
    /// </summary>
    public string lastCheckConfig = new System.DateTime(1999, 1, 1).ToString();
    public string contentUpdateTime = new System.DateTime(1999, 1, 1).ToString();
    public int checkPerHour = 12;
    
    public int liveEachAds = 15;
    public int liveEachPurchase = 50;
    public int liveInfinityInHour = 24;
    
    public int unlockDefault = 1;
    public int unlockWithStars = 2;

    public float gameBeginTime = 1;
}
