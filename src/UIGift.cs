/*
 * Manages a timed gift popup, shared through one static instance and one static Gift, that the
 * player can claim once its unlock time has passed. While the component is enabled, a coroutine
 * rebuilds a countdown or reward label every second. Show and Hide fade and scale the popup and
 * keep the static animStatus up to date, so the buttons ignore clicks during a transition. A claim
 * shakes the gift, hides it, emits particles, and only then grants lives or infinite-life minutes
 * through GameManager.UILive. Gift computes the next unlock time and stores it in PlayerPrefs, so
 * it survives restarts.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UIGift : MonoBehaviour
{
    [SerializeField] private UIAnimation anim;

    [Header("Buttons")]
    [SerializeField] private Button showButton;
    [SerializeField] private Text showButtonTitle;
    [SerializeField] private Text showButtonStatus;
    [SerializeField] private Button x2Button;
    [SerializeField] private Text x2ButtonContent;

    [Header("GiftGroup")]
    [SerializeField] private Button hideButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Image fadeImage;
    [SerializeField] private Button clampButton;
    [SerializeField] private Text clampButtonTitle;
    [SerializeField] private Text clampButtonStatus;
    [SerializeField] private GameObject giftGroup;
    [SerializeField] private GameObject giftGameObject;
    [SerializeField] private ParticleLockAt livesParticle;

    [SerializeField] private int happyTimeHour = 19;
    [SerializeField] private int happyTimeMinute = 30;

    /// <summary>
    /// Static, so every UIGift sees the same gift and it outlives disable and re-enable; it is
    /// loaded lazily from PlayerPrefs on first use.
    /// </summary>
    static Gift gift;
    /// <summary>
    /// Written both by the UIAnimation status event and directly by Show, Hide and their tween
    /// callbacks; every click handler checks it to reject input mid-transition.
    /// </summary>
    public static UIAnimStatus animStatus;
    static string title;
    static string status;

    /// <summary>
    /// Gates the fully transparent hideButton; both branches of Show set it to true, so that button
    /// can close the popup once it is shown.
    /// </summary>
    private bool clampedToClose;
    /// <summary>
    /// Stored by Show and consumed by Clamp; actionOnClamp is cleared after one use, and
    /// actionOnAnimationDone fires when the reward particles finish.
    /// </summary>
    private TweenCallback actionOnClamp;
    private TweenCallback actionOnAnimationDone;

    #region SINGLETON - Điều khiển UIGift

    /// <summary>
    /// Whichever UIGift ran Awake last becomes the target of the static ShowGift, HideGift and
    /// SetNotification calls.
    /// </summary>
    static UIGift instance;
    void Awake()
    {
        // Singleton
        instance = this;

        // Tween
        anim = GetComponent<UIAnimation>();
        // Mirrors the UIAnimation status into the shared static field that the button handlers
        // read.
        anim.OnStatusChanged += (status) => animStatus = status;

        // Giao diện tóm tắt nhỏ
        showButton.onClick.RemoveAllListeners();
        // Removing old listeners first means each button ends up with exactly one handler, even if
        // Awake runs on more than one object.
        showButton.onClick.AddListener(() =>
        {
            if (animStatus != UIAnimStatus.IsAnimation)
            {
                Show();
            }
        });

        // Giao diện GIFT
        // 100% transparent background
        hideButton.onClick.RemoveAllListeners();
        hideButton.onClick.AddListener(() =>
        {
            // Besides waiting for the animation, this backdrop also needs clampedToClose, whereas
            // closeButton below only checks the animation.
            if (clampedToClose && animStatus != UIAnimStatus.IsAnimation)
            {
                Hide();
            }
        });
        // Transparent background
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            if (animStatus != UIAnimStatus.IsAnimation)
            {
                Hide();
            }
        });
        clampButton.onClick.RemoveAllListeners();
        clampButton.onClick.AddListener(() =>
        {
            // Before the unlock time, a click only plays a lock sound; after it, the normal single
            // reward is claimed.
            if (gift.status == GiftStatus.CanClamp)
            {
                Clamp();
            }
            else
            {
                SoundController.Play("sfx_lock");
            }
        });
        x2Button.onClick.RemoveAllListeners();
        // Doubles the reward through a rewarded ad; see ShowAdsToX2.
        x2Button.onClick.AddListener(() => { ShowAdsToX2(); });

        // Set default
        fadeImage.SetAlpha(0f);
        // Starting transparent, at scale zero and inactive means the first Show animates in from
        // nothing.
        giftGameObject.transform.SetScale(0f);
        giftGroup.SetActive(false);
    }
    void OnEnable()
    {
        // A new refresh loop starts on every enable; OnDisable stops it again, so only one loop
        // runs at a time.
        StartCoroutine(UpdateStatus());
        showButton.gameObject.SetActive(true);
        showButtonTitle.gameObject.SetActive(true);
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
    IEnumerator UpdateStatus()
    {
        if (gift == null)
        {
            // Loads the saved gift only when no gift exists yet; a gift passed to Show is kept.
            gift = Gift.GetHappyTime(happyTimeHour, happyTimeMinute);
        }

        // Never ends by itself; it stops when the component is disabled and StopAllCoroutines
        // runs.
        while (true)
        {
            UpdateText();
            yield return new WaitForSeconds(1);
        }
    }
    void UpdateText()
    {
        // Skips the refresh when there is no gift yet or when this object is inactive.
        if (gift != null && gameObject.activeSelf)
        {
            gift.title = ConvertTypeToTitle(gift.type);
            if (gift.status == GiftStatus.NotTime)
            {
                // Time left until timeClamp; the status check above ensures it is still positive
                // here.
                TimeSpan countDownData = gift.countDown;

                title = gift.title.ToUpper();
                // Hours count whole hours, days included. Example: 1h 5m 9s left shows "Clamp in -
                // 01:05:09", 25h 30m "Clamp in - 25:30:00", while 4m 9s left shows "Clamp in -
                // 04:09".
                if (countDownData.TotalHours >= 1)
                {
                    status = "Clamp in - "
                        + ((int)countDownData.TotalHours).ToString("00")
                        + ":" + countDownData.Minutes.ToString("00")
                        + ":" + countDownData.Seconds.ToString("00");
                }
                else
                {
                    status = "Clamp in - "
                        + countDownData.Minutes.ToString("00")
                        + ":" + countDownData.Seconds.ToString("00");
                }

                showButtonTitle.text = title;
                showButtonStatus.text = status;
                // The popup labels are refreshed only while the gift object is active; the small
                // summary button is always refreshed.
                if (instance.giftGameObject.activeSelf)
                {
                    clampButtonTitle.text = title;
                    clampButtonStatus.text = status;

                    // Inactive ads because status is not ready
                    if (x2Button && x2ButtonContent)
                    {
                        // Before the unlock time, the double-reward button is hidden, and this
                        // happens only when both of its references are assigned.
                        x2Button.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                title = gift.title.ToUpper();
                // Once the gift is claimable, the summary shows the reward; for example, Live with
                // 15 becomes "15 lives". RewardType.Null and any other type fall back to "clamp
                // now".
                if (gift.rewardType == RewardType.LiveInfinite)
                {
                    status = "infinite live";
                }
                else if (gift.rewardType == RewardType.Live)
                {
                    status = gift.rewardValue + " lives";
                }
                else if (gift.rewardType == RewardType.Diamond)
                {
                    status = gift.rewardValue + " diamonds";
                }
                else
                {
                    status = "clamp now";
                }

                showButtonTitle.text = title;
                showButtonStatus.text = status;
                if (instance.giftGameObject.activeSelf)
                {
                    // Title
                    clampButtonTitle.text = title;

                    // Clamp button
                    if (gift.rewardType == RewardType.LiveInfinite)
                    {
                        // Infinite life adds the duration; for example, a value of 15 reads
                        // "infinite live in 15 minutes".
                        clampButtonStatus.text = status + " in "
                            + gift.rewardValue + " minutes";
                    }
                    else
                    {
                        clampButtonStatus.text = status;
                    }

                    // X2
                    if (gift.rewardType != RewardType.Null)
                    {
                        // The label names the amount added by doubling, which is one extra
                        // rewardValue, because Clamp(2) multiplies the value by 2.
                        if (gift.rewardType == RewardType.LiveInfinite)
                        {
                            x2ButtonContent.text = "X2 +" + gift.rewardValue + " minutes";
                        }
                        else if (gift.rewardType == RewardType.Live)
                        {
                            x2ButtonContent.text = "X2 +" + gift.rewardValue + " lives";
                        }
                        else if (gift.rewardType == RewardType.Diamond)
                        {
                            x2ButtonContent.text = "X2 +" + gift.rewardValue + " diamonds";
                        }
                        x2Button.gameObject.SetActive(true);
                    }
                    else
                    {
                        // A gift with no reward type offers no doubling.
                        x2Button.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Does nothing until some UIGift has run Awake and set instance.
    /// </summary>
    public static void ShowGift(Gift data = null, float timeAnimation = 0.25f, TweenCallback onClamp = null, TweenCallback onAnimationDone = null)
    {
        if (instance != null)
        {
            instance.Show(data, timeAnimation, onClamp, onAnimationDone);
        }
    }
    void Show(Gift data = null, float timeAnimation = 0.25f, TweenCallback onClamp = null, TweenCallback onAnimationDone = null)
    {
        // Marks the popup as animating right away, so the buttons ignore clicks until the scale
        // tween completes.
        animStatus = UIAnimStatus.IsAnimation;

        // Lần đầu tiên xem (xảy ra khi là popup không phải happy time nữa)
        if (data != null)
        {
            // A supplied gift replaces the shared one; this lasts until Clamp swaps it out again.
            gift = data;
            clampedToClose = true;
        }
        else
        {
            if (gift == null)
            {
                gift = Gift.GetHappyTime(happyTimeHour, happyTimeMinute);
            }

            clampedToClose = true;
        }

        clampButton.interactable = true;
        giftGroup.SetActive(true);
        // Killing running tweens first stops a Hide fade or scale that is still in progress from
        // fighting this one.
        fadeImage.transform.DOKill();
        fadeImage.DOFade(1, timeAnimation);
        giftGameObject.transform.DOKill();
        // animStatus becomes IsShow only when the scale tween ends; HideGift depends on that
        // state.
        giftGameObject.transform.DOScale(1, timeAnimation).OnComplete(() =>
        {
            animStatus = UIAnimStatus.IsShow;
        });
        // Fills the labels at once instead of waiting up to a second for the next coroutine tick.
        UpdateText();

        // These replace any callbacks left over from an earlier Show that was never claimed.
        actionOnClamp = onClamp;
        actionOnAnimationDone = onAnimationDone;
    }

    public static void SetNotification()
    {
        if (instance == null)
        {
            return;
        }

        int hourClamp = instance.happyTimeHour;
        int minuteClamp = instance.happyTimeMinute;

        // Schedules two notifications, each 15 units of its reward type: Live at the happy time
        // minus 8 hours, and LiveInfinite at the happy time. With 19:30, after 19:30 both are set
        // for tomorrow, at 11:30 and 19:30. Between 11:30 and 19:30, Live is set for tomorrow
        // 11:30 and LiveInfinite for today 19:30. Before 11:30, both are set for today.
        if (DateTime.Now > DateTime.Today.AddHours(hourClamp).AddMinutes(minuteClamp))
        {
            // + 1 live
            DateTime tomorrow = DateTime.Today.AddDays(1).AddHours(hourClamp - 8);
            NotifiHelper.SetHappyTime(tomorrow.AddMinutes(minuteClamp), RewardType.Live, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");

            // live infinite
            tomorrow = DateTime.Today.AddDays(1).AddHours(hourClamp);
            NotifiHelper.SetHappyTime(tomorrow.AddMinutes(minuteClamp), RewardType.LiveInfinite, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");
        }
        else if (DateTime.Now > DateTime.Today.AddHours(instance.happyTimeHour - 8).AddMinutes(instance.happyTimeMinute))
        {
            // + 1 live
            DateTime tomorrow = DateTime.Today.AddDays(1).AddHours(hourClamp - 8);
            NotifiHelper.SetHappyTime(tomorrow.AddMinutes(minuteClamp), RewardType.Live, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");

            // live infinite
            tomorrow = DateTime.Today.AddHours(hourClamp);
            NotifiHelper.SetHappyTime(tomorrow.AddMinutes(minuteClamp), RewardType.LiveInfinite, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");
        }
        else
        {
            // + 1 live
            DateTime today = DateTime.Today.AddHours(hourClamp - 8);
            NotifiHelper.SetHappyTime(today.AddMinutes(minuteClamp), RewardType.Live, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");

            // live infinite
            today = DateTime.Today.AddHours(hourClamp);
            NotifiHelper.SetHappyTime(today.AddMinutes(minuteClamp), RewardType.LiveInfinite, 15, "Now is the HAPPY TIMES!", "Reflex yourself with music!");
        }
    }

    public static void HideGift()
    {
        // Hides only a popup that is fully shown, never one that is still opening or closing.
        if (instance && animStatus == UIAnimStatus.IsShow)
        {
            instance.Hide();
        }
    }
    void Hide(float timeAnimation = 0.15f)
    {
        // Ignores clamp-related state; the reward is only granted through Clamp.
        animStatus = UIAnimStatus.IsAnimation;
        fadeImage.transform.DOKill();
        fadeImage.DOFade(0f, timeAnimation);
        giftGameObject.transform.DOKill();
        // The group is deactivated only after the scale reaches zero, so the popup shrinks visibly
        // before it disappears.
        giftGameObject.transform.DOScale(0, timeAnimation).OnComplete(() =>
        {
            animStatus = UIAnimStatus.IsHide;
            giftGroup.SetActive(false);
        });
    }

    void Clamp(int scale = 1)
    {
        // Runs before the shake, and the callback is cleared so that a later claim does not fire
        // it again.
        actionOnClamp?.Invoke();
        actionOnClamp = null;

        instance.clampButton.interactable = false;
        // Disabling the button blocks repeat claims during the shake. DOKill(true) finishes any
        // running Show tween at once, so the shake starts from full scale.
        instance.giftGameObject.transform.DOKill(true);
        // A 0.5 second shake with strength 0.25, vibrato 10 and randomness 90; everything else
        // waits until the shake ends.
        instance.giftGameObject.transform.DOShakeScale(0.5f, 0.25f, 10, 90).OnComplete(() =>
            {
                Hide();
                // The reward is read before gift is replaced below, so the particle callback
                // grants the old gift's reward. With scale 2 from the ad, 15 becomes 30.
                var rewardValue = gift.rewardValue * scale;
                var rewardType = gift.rewardType;
                SoundController.Play("sfx_unlock");
                // The reward is applied only in the particle onDone callback, after
                // actionOnAnimationDone has run.
                livesParticle?.Emit(rewardValue, 0.5f, onDone: () =>
                {
                    actionOnAnimationDone?.Invoke();
                    if (rewardType == RewardType.LiveInfinite)
                    {
                        GameManager.UILive.InfiniteLife(rewardValue);
                    }
                    else
                    {
                        GameManager.UILive.AddLife(rewardValue);
                    }
                });

                // A gift that was passed in is replaced by whatever PlayerPrefs holds. A
                // happy-time gift is given its next slot, which is saved with a value of 15.
                if (gift.type != DataType.HappyTime)
                {
                    gift = Gift.GetHappyTime(happyTimeHour, happyTimeMinute);
                }
                else
                {
                    gift = Gift.SetHappyTime(happyTimeHour, happyTimeMinute, 15, true);
                }
            });
    }

    void ShowAdsToX2()
    {
        // When no rewarded-ad object exists, a click does nothing. On a failed or skipped ad,
        // nothing is claimed.
        if (GameManager.AdVideoReward)
        {
            GameManager.AdVideoReward.Show((success) =>
            {
                if (success)
                {
                    Clamp(2);
                }
            }, "x2Value");
        }
    }

    /// <summary>
    /// Maps the gift type to a display title; any type not listed, including new enum values, shows
    /// "Gift".
    /// </summary>
    private string ConvertTypeToTitle(DataType id)
    {
        switch (id)
        {
            case DataType.HappyTime:
                return "Happy Time";
            case DataType.RemiderOne:
                return "Only for you";
            case DataType.RemiderTwo:
                return "Special for you";
            case DataType.RemiderThree:
                return "Time of you";
            case DataType.InfiniteLive:
                return "Infinity Live";
            default:
                return "Gift";
        }
    }
}

/// <summary>
/// A plain data object holding an unlock time and a reward; static helpers build gifts and persist
/// them to PlayerPrefs.
/// </summary>
public class Gift
{
    public DataType type;

    /// <summary>
    /// Defaults to a date long past, so a Gift whose time is never set reports CanClamp at once.
    /// </summary>
    private DateTime _timeClamp = new DateTime(1999, 1, 1);

    /// <summary>
    /// Picks the next reward time. With 19:30: after 19:30 it is tomorrow 11:30 with Live; between
    /// 11:30 and 19:30 it is today 19:30 with LiveInfinite; before 11:30 it is today 11:30 with
    /// Live.
    /// </summary>
    public static Gift SetHappyTime(int hourClamp = 0, int minuteClamp = 0, int rewardValue = 15, bool save = false)
    {
        if (DateTime.Now > DateTime.Today.AddHours(hourClamp).AddMinutes(minuteClamp))
        {
            DataType type0 = DataType.HappyTime;

            // Ngày mai (trừ UTC +8)
            DateTime timeClamp = DateTime.Today.AddDays(1).AddHours(hourClamp - 8);

            return Set(type0, timeClamp.AddMinutes(minuteClamp), RewardType.Live, rewardValue, save);
        }
        else if (DateTime.Now > DateTime.Today.AddHours(hourClamp - 8).AddMinutes(minuteClamp))
        {
            DataType type0 = DataType.HappyTime;

            // Hôm nay
            DateTime timeClamp = DateTime.Today.AddHours(hourClamp);

            return Set(type0, timeClamp.AddMinutes(minuteClamp), RewardType.LiveInfinite, rewardValue, save);
        }
        else
        {
            DataType type0 = DataType.HappyTime;

            // Hôm nay (trừ UTC +8)
            DateTime timeClamp = DateTime.Today.AddHours(hourClamp - 8);

            return Set(type0, timeClamp.AddMinutes(minuteClamp), RewardType.Live, rewardValue, save);
        }
    }
    /// <summary>
    /// With save set, the four PlayerPrefs keys that GetHappyTime reads back are written. The time
    /// is stored as ToString text and later read with DateTime.Parse.
    /// </summary>
    public static Gift Set(DataType type, DateTime time, RewardType rewardType = RewardType.LiveInfinite, int rewardValue = 15, bool save = false)
    {
        if (save)
        {
            PlayerPrefs.SetInt("giftType", (int)type);
            PlayerPrefs.SetString("timeClamp", time.ToString());
            PlayerPrefs.SetInt("rewardValue", rewardValue);
            PlayerPrefs.SetInt("rewardType", (int)rewardType);
            PlayerPrefs.Save();
        }

        Gift data = new Gift();
        data.type = type;
        data.timeClamp = time;
        data.rewardType = rewardType;
        data.rewardValue = rewardValue;

        UILog.Log("timeClamp: " + data.timeClamp);

        return data;
    }
    /// <summary>
    /// Reads the saved type, value and reward type, using HappyTime, 15 and the given type as
    /// defaults. Only the time gets special handling when it is missing or unreadable.
    /// </summary>
    public static Gift GetHappyTime(int hourClamp, int minuteClamp, RewardType type = RewardType.LiveInfinite)
    {
        Gift data = new Gift();

        data.type = (DataType)PlayerPrefs.GetInt("giftType", (int)DataType.HappyTime);
        string timeClamp = PlayerPrefs.GetString("timeClamp", "");
        data.rewardValue = PlayerPrefs.GetInt("rewardValue", 15);
        data.rewardType = (RewardType)PlayerPrefs.GetInt("rewardType", (int)type);
        // With no saved time, the gift unlocks at the next multiple of five minutes after now, and
        // only that time is saved.
        if (string.IsNullOrEmpty(timeClamp))
        {
            var minute = DateTime.Now.Minute;
            // Always rounds strictly upward; for example, 14:07 gives 14:10, 14:05 gives 14:10,
            // and 14:57 gives minute 60, which AddMinutes turns into 15:00.
            if (minute < 5) { minute = 5; }
            else if (minute < 10) { minute = 10; }
            else if (minute < 15) { minute = 15; }
            else if (minute < 20) { minute = 20; }
            else if (minute < 25) { minute = 25; }
            else if (minute < 30) { minute = 30; }
            else if (minute < 35) { minute = 35; }
            else if (minute < 40) { minute = 40; }
            else if (minute < 45) { minute = 45; }
            else if (minute < 50) { minute = 50; }
            else if (minute < 55) { minute = 55; }
            else if (minute < 60) { minute = 60; }

            // Clamp ngay lần đầu
            data.timeClamp = DateTime.Today.AddHours(DateTime.Now.Hour).AddMinutes(minute);
            PlayerPrefs.SetString("timeClamp", data.timeClamp.ToString());
            PlayerPrefs.Save();
        }
        else
        {
            try
            {
                // Parses the text that Set or this method wrote earlier through DateTime.ToString.
                data.timeClamp = DateTime.Parse(timeClamp);
            }
            catch (Exception e)
            {
                // If parsing fails, the time is rebuilt with the same three-way rule as
                // SetHappyTime. Only the time is rewritten, and the error is logged.
                if (DateTime.Now > DateTime.Today.AddHours(hourClamp).AddMinutes(minuteClamp))
                {
                    // Ngày mai (trừ UTC +8)
                    data.timeClamp = DateTime.Today.AddDays(1).AddHours(hourClamp - 8).AddMinutes(minuteClamp);
                }
                else if (DateTime.Now > DateTime.Today.AddHours(hourClamp - 8).AddMinutes(minuteClamp))
                {
                    // Hôm nay
                    data.timeClamp = DateTime.Today.AddHours(hourClamp).AddMinutes(minuteClamp);
                }
                else
                {
                    // Hôm nay (trừ UTC +8)
                    data.timeClamp = DateTime.Today.AddHours(hourClamp - 8).AddMinutes(minuteClamp);
                }

                PlayerPrefs.SetString("timeClamp", data.timeClamp.ToString());
                PlayerPrefs.Save();

                Debug.LogError("Gift Get: " + e.Message + "\n" + e.StackTrace);
            }
        }

        UILog.Log("timeClamp: " + data.timeClamp);

        return data;
    }

    public TimeSpan countDown
    {
        get
        {
            // Goes negative once the unlock time has passed.
            return timeClamp - DateTime.Now;
        }
    }
    public DateTime timeClamp
    {
        get
        {
            return _timeClamp;
        }
        set
        {
            if (_timeClamp != value)
            {
                _timeClamp = value;
            }
        }
    }
    public GiftStatus status
    {
        get
        {
            // Claimable only once now is strictly later than timeClamp.
            if (timeClamp < DateTime.Now)
            {
                return GiftStatus.CanClamp;
            }
            else
            {
                return GiftStatus.NotTime;
            }
        }
    }

    // Content Data
    private string _title;
    public string title
    {
        get
        {
            return _title;
        }
        set
        {
            if (_title != value)
            {
                _title = value;
            }
        }
    }
    public RewardType rewardType = RewardType.LiveInfinite;
    public int rewardValue = 15;
}
