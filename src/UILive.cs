/*
 * Tracks and shows the player's lives, the countdown to the next life and a timed infinite-life
 * mode, all kept on the shared GameManager.userData. StopUpdate saves the current time.
 * StartUpdate runs Check, which uses that saved time to add the lives earned while stopped, then
 * starts a once-per-second CountdownUpdate loop. InfiniteLife and LimitedPass stop the loop,
 * refill lives, extend the infinite timer and restart it. UpdateLifeText draws whichever state
 * applies.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILive : MonoBehaviour {
    [SerializeField] private Text liveText;
    [SerializeField] private Button liveButton;
    [SerializeField] private int liveTextSmallFont = 16;
    [NonSerialized] public static readonly string lifeFormat = "{0}/{1}";

    private string timeStr = "";
    private string hh = "";
    private string mm = "";
    private string ss = "";
    /// <summary>
    /// Seconds until lives are full, counting whole intervals only, not the partial liveCountDown;
    /// e.g. liveMax 5, lives 3, liveBySeconds 1800 gives 3600. Returns 0 when userData is null or
    /// lives are already at or above the max.
    /// </summary>
    public int livesMaxInSeconds
    {
        get {
            if (userData != null && gameConfig.liveMax > userData.lives)
            {
                return (gameConfig.liveMax - userData.lives) * gameConfig.liveBySeconds;
            }
            return 0;
        }
    }

    /// <summary>
    /// Reads userData without a null check, so it needs GameManager.userData to be set.
    /// </summary>
    public bool IsCanPlay {
        get {
            if (userData.lives > 0 || userData.isUnLimitedPass || userData.liveInfinityCountDown > 0)
            {
                return true;
            }

            return false;
        }
    }
    
    private static GameConfig gameConfig {
        get {
            return GameManager.gameConfig;
        }
    }
    
    private static UserData userData {
        get { return GameManager.userData; }
        set{GameManager.userData = value;}
    }
    
    /// <summary>
    /// If either reference is missing, it logs and returns before adding the listener, so the
    /// button does nothing.
    /// </summary>
    private void Awake() {
        if (liveButton == null) {
            Debug.LogError("[UILive] liveButton NULL");
            return;
        }
        
        if (liveText == null) {
            Debug.LogError("[UILive] liveText NULL");
            return;
        }
        
        liveButton.onClick.AddListener(() => {
                                           GameManager.UIIAP.Show(IAPType.All);
                                       });
    }

    public void StartUpdate() {
        // Unity can't start a coroutine on an inactive object, so this does nothing while the
        // object is hidden.
        if (userData != null && gameObject.activeInHierarchy) {
            // Stopping first keeps only one CountdownUpdate running. Check runs before the loop so
            // time spent offline is counted before the per-second ticking starts.
            StopAllCoroutines();
            Check();
            StartCoroutine(CountdownUpdate());
        }
    }

    public void StopUpdate() {
        if (userData != null && gameObject.activeInHierarchy) {
            // Saved with the local culture's DateTime.ToString format. Check reads it back with
            // DateTime.Parse to measure the time away.
            userData.updateTime = DateTime.Now.ToString();
            StopAllCoroutines();
        }
    }

    public void Check() {
        if (userData != null) {
            var oldDT = DateTime.Parse(userData.updateTime);
            int passTime = (int) (DateTime.Now - oldDT).TotalSeconds;
            // A clock set backwards would give a negative gap, and that would remove lives.
            if (passTime < 0) {
                passTime = 0;
            }

            // Whole intervals earned; e.g. liveBySeconds 1800 and passTime 4000 give 2 lives with
            // 400 seconds left over.
            int passLives = passTime / gameConfig.liveBySeconds;

            // Lives raised above liveMax by AddLife are left untouched here.
            if (userData.lives <= gameConfig.liveMax) {
                userData.lives = Mathf.Clamp(userData.lives + passLives, 0, gameConfig.liveMax);
            }
            userData.liveCountDown = userData.lives >= gameConfig.liveMax ? 
                                         0 : 
                                         Mathf.Clamp(userData.liveCountDown, 0, gameConfig.liveBySeconds);
            // With no lives and no countdown running, a fresh full interval is started.
            if (userData.lives == 0 && userData.liveCountDown == 0) {
                userData.liveCountDown = gameConfig.liveBySeconds;
            }
            // The time left over after the whole intervals above comes off the countdown once.
            if (userData.liveCountDown > passTime % gameConfig.liveBySeconds) {
                userData.liveCountDown -= passTime % gameConfig.liveBySeconds;
            } else {
                // E.g. countdown 500 and remainder 400 leave 100. Countdown 300 ends at 0, and
                // CountdownUpdate's idle branch then reloads a full interval.
                userData.liveCountDown = 0;
            }

            UpdateLifeText();
        }
    }
    
    
    public void UpdateLifeText() {
        try {
            
            
            if (userData != null) {
                timeStr = "";
                if (userData.liveInfinityCountDown > 0) {
                    // Hours are not wrapped, so 3725 seconds shows 01:02:05 and 100 hours or more
                    // prints three digits.
                    hh = ((userData.liveInfinityCountDown / 3600)).ToString("00");
                    mm = ((userData.liveInfinityCountDown / 60 % 60)).ToString("00");
                    ss = ((userData.liveInfinityCountDown % 60)).ToString("00");
                    if (userData.isUnLimitedPass) {
                        liveText.text = $"<size={liveTextSmallFont + 4}>Limited</size>\n<size={liveTextSmallFont}>{hh}:{mm}:{ss}</size>";
                    } else {
                        liveText.text = $"999+\n<size={liveTextSmallFont}>{hh}:{mm}:{ss}</size>";
                    }
                } else {
                    if (userData.isUnLimitedPass) {
                        // The pass flag only lives as long as the infinite timer. It is cleared
                        // the first time the text is drawn after the timer reaches 0.
                        userData.isUnLimitedPass = false;
                    }
                    if (userData.liveCountDown != 0) {
                        // These locals hide the mm and ss fields. E.g. lives 3, max 5, countdown
                        // 125 gives "3/5" plus "02:05" on a smaller second line.
                        var mm = (userData.liveCountDown / 60).ToString("00");
                        var ss = (userData.liveCountDown % 60).ToString("00");
                        timeStr = $"\n<size={liveTextSmallFont}>{mm}:{ss}</size>";
                    }
                    liveText.text = $"{string.Format(lifeFormat, userData.lives, gameConfig.liveMax)}{timeStr}";
                }
            }
        } catch (Exception e) {
            // Errors are logged and swallowed, so the label may keep showing stale text.
            Debug.LogError($"LifeCountdownHelper/UpdateLifeText: {e.Message} at {e.StackTrace}");
        }
    }

    public void InfiniteLife(int minutes) {
        if (userData != null) {
            // Stopping first saves updateTime, so the Check inside StartUpdate sees almost no
            // elapsed time.
            StopUpdate();
            userData.lives = gameConfig.liveMax;
            userData.liveCountDown = 0;
            // Adds to any time left, so repeated grants stack.
            userData.liveInfinityCountDown += (long) TimeSpan.FromMinutes(minutes).TotalSeconds;
            StartUpdate();
        }
    }

    public void LimitedPass(int minutes) {
        if (userData != null) {
            StopUpdate();
            userData.lives = gameConfig.liveMax;
            userData.liveCountDown = 0;
            userData.liveInfinityCountDown += (long) TimeSpan.FromMinutes(minutes).TotalSeconds;
            // Same as InfiniteLife, but the label shows "Limited" instead of "999+" while the
            // timer runs.
            userData.isUnLimitedPass = true;
            StartUpdate();
        }
    }

    public void AddLife(int life) {
        // Life grants are ignored while either unlimited mode is active.
        if (userData.isUnLimitedPass || userData.liveInfinityCountDown > 0) {
            UILog.Log($"isUnLimitedPass: {userData.isUnLimitedPass} liveInfinityCountDown: {userData.liveInfinityCountDown}");
            return;
        }

        // Not clamped, so lives can go above liveMax; the countdown is cleared once the max is
        // reached.
        userData.lives += life;
        if (userData.lives >= gameConfig.liveMax) {
            userData.liveCountDown = 0;
        }

        UpdateLifeText();
    }

    private IEnumerator CountdownUpdate() {
        while (true) {
            if (userData != null) {
                // Only one timer ticks per second: the infinite timer comes first, and
                // regeneration pauses until it runs out.
                if (userData.liveInfinityCountDown > 0) {
                    userData.liveInfinityCountDown--;
                    UpdateLifeText();
                    yield return new WaitForSeconds(1.0f);
                } else if (userData.liveCountDown > 0) {
                    userData.liveCountDown--;
                    if (userData.liveCountDown == 0) {
                        // AddLife redraws the label itself, so UpdateLifeText is called only on
                        // the other branch.
                        AddLife(1);
                    } else {
                        UpdateLifeText();
                    }
                    yield return new WaitForSeconds(1.0f);
                } else {
                    // Idle branch: it yields one frame, then starts a full interval if lives are
                    // below the max; at full lives it polls every frame.
                    userData.liveCountDown = 0;
                    if (userData.lives < gameConfig.liveMax) {
                        userData.liveCountDown = gameConfig.liveBySeconds;
                    }
                    yield return null;
                }
            }
        }
    }
}
