/*
 * Holds the reward payload of a local notification, serialized to JSON when the notification is
 * scheduled and parsed back when it is read.
 */
using System;
using UnityEngine;

public class NotiData
{
    public DataType id;

    public RewardType rewardType;

    public int rewardValue;

    public long expires;

    public string time = DateTime.Now.ToString();

    public NotiData(DataType id, DateTime time, RewardType rewardType = RewardType.LiveInfinite, int value = 0, int expiresInHours = 24)
    {
        this.id = id;
        this.rewardType = rewardType;
        this.rewardValue = value;
        this.time = time.ToString();
        // The expiry is kept as DateTime ticks, so readers compare it against DateTime.Now.Ticks;
        // with the default, 24 hours after the given time.
        this.expires = time.AddHours(expiresInHours).Ticks;
    }
}
