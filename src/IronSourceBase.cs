/*
 * Holds state shared by ad helper components: the placement name sent to the SDK and analytics, an
 * inspector-wired event raised on reward, a cached availability flag, an init flag, and the
 * pending show callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Subclassing UnityEvent with Serializable lets Unity show and save the listener list in the
/// inspector.
/// </summary>
[Serializable]
public class RewardedFinishedEvent : UnityEvent
{
}

public class IronSourceBase : MonoBehaviour
{
    [Tooltip("Placement Name")]
    public string placementName = "DefaultRewardedVideo";

    [SerializeField]
    [Tooltip("Event Player finished watching the video ad and is being rewarded with OnFinished")]
    RewardedFinishedEvent m_OnFinish = new RewardedFinishedEvent();

    public RewardedFinishedEvent OnFinished
    {
        get { return m_OnFinish; }
        set { m_OnFinish = value; }
    }

    [HideInInspector]
    public bool available { get; set; }

    public bool isInit { get; set; }

    public Action<bool> ShowSuccess { get; set; }
}
