/*
 * Shows one stage as a row of the stage list and starts it when chosen. FillData sets the number,
 * name, subtitle, stars, icon and background depending on whether the stage is unlocked,
 * video-unlocked or locked, and whether it has been played. OnSelected and ScrollTo scroll the
 * list to the row when needed, then focus it or check whether it can be played. CheckStageToPlay
 * starts playable stages and otherwise hands the stage to GameManager's unlock check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class StageView : MonoBehaviour
{
    [SerializeField] Image stageRank;
    [SerializeField] Text stageName;
    [SerializeField] Text stageSubName;
    [SerializeField] Color colorNomal = Color.white;
    [SerializeField] Color colorSuggest = Color.green;
    [SerializeField] Color colorLock = Color.black;
    [SerializeField] Material materialNormal;
    [SerializeField] Material materialAppdative;
    [SerializeField] Text stageNumber;
    [SerializeField] Image iconImage;
    [SerializeField] Button buttonPlay;
    [SerializeField] Button buttonScroll;
    [SerializeField] [Header("Stars")] Sprite[] starSprites;
    [SerializeField] [Header("Icons")] Sprite iconLock;
    [SerializeField] public Sprite iconPlay;
    [SerializeField] public Sprite iconVideo;
    [SerializeField] public Sprite iconLove;
    [SerializeField] public Sprite iconMore;

    [SerializeField] [Header("Backgrounds")] Image backgroundLock;
    [SerializeField] Image backgroundNormal;
    [SerializeField] Transform scaleOnBeatTransform;
    [SerializeField] [Header("Data")] public Stage stage;
    
    private void Awake()
    {
        // Some FillData branches test for an empty subtitle, so clearing it here makes the first
        // fill write one, and later fills only recolour it.
        stageSubName.text = "";
    }

    public void OnSelected(bool autoScroll)
    {
        // Indexes 0 to 9998 are real stages, and anything else shows a notice.
        if (stage.index >= 0 && stage.index < 9999)
        {
            if (stage.index != StageListView.currentIndex)
            {
                // A row other than the current one scrolls into place only when autoScroll is set.
                // The current row is checked at once, without the unlock delay.
                if (autoScroll) StageListView.ScrollTo(stage.index);
                CheckStageToPlay(autoScroll);
            }
            else CheckStageToPlay(false);
        }
        else
        {
            UIToast.ShowNotice("Get more stage right now...!");
        }
    }

    public void ScrollTo()
    {
        // Focus comes once the scroll finishes, through its done callback.
        if (stage.index != StageListView.currentIndex) StageListView.ScrollTo(stage.index, SetFocus);
        else CheckStageToPlay(false);
    }

    void CheckStageToPlay(bool isAutoScoll)
    {
        if (!string.IsNullOrEmpty(stage.id))
        {
            // With no lives left, this shows an error toast and the purchase screen, and nothing
            // else happens.
            if (!GameManager.UILive.IsCanPlay)
            {
                UIToast.ShowError(LocalizedManager.Key("base_NotEnoughtLiveToPlay"));
                GameManager.UIIAP.Show(IAPType.All);
            }
            else
            {
                // unlockTemp is a tick deadline for a temporary unlock, set to 0 once it has
                // passed or the stage is fully unlocked. Example: unlock 0 with a deadline an hour
                // ahead plays the stage. After that hour it is cleared and the unlock check runs
                // instead.
                if (stage.unlockTemp <= DateTime.Now.Ticks || stage.unlock == 1) stage.unlockTemp = 0;

                if (stage.unlock == 1 || stage.unlockTemp > DateTime.Now.Ticks)
                {
                    StageListView.curStageView = this;
                    GameManager.userData.lastPlayStage = stage.id;
                    GameManager.curStage = stage;
                    GameManager.GoToGame();
                }
                else
                {
                    if (isAutoScoll)
                    {
                        // When the list auto-scrolls, the unlock check waits 0.35 seconds.
                        DOVirtual.DelayedCall(0.35f, () => GameManager.CheckStageUnlock(stage));
                    }
                    else GameManager.CheckStageUnlock(stage);
                }
            }
        }
    }

    public void FillData(Stage stageData = null)
    {
        if (stageData != null)
        {
            stage = stageData;
        }

        // Shown numbers count from 1, so index 0 shows "1".
        stageNumber.text = (stage.index + 1).ToString();
        stageName.text = stage.name.ToUpper();
        string sub = "";
        if (stage.unlock == 1)
        {
            stageNumber.color = colorNomal;
            stageName.color = colorNomal;
            if (stage.totalPlay == 0)
            {
                if (!string.IsNullOrEmpty(stage.nameSub))
                {
                    sub = stage.nameSub;
                    // Subtitles are wrapped in a rich-text colour tag built with
                    // ColorHelper.RGBConverter and 200. The recolouring branches replace that
                    // exact text, so every branch must build it the same way.
                    stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorNomal, 200) + ">" + sub.ToUpper() + "</color>";
                }
                else if (string.IsNullOrEmpty(stageSubName.text) || stage.unlockType == UnlockType.VideoAd)
                {
                    sub = GameManager.musicSlogan;
                    stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorNomal, 200) + ">" + sub.ToUpper() + "</color>";
                }
                else
                {
                    // The slogan kept from a locked fill takes the normal colour.
                    stageSubName.text = stageSubName.text.Replace(ColorHelper.RGBConverter(colorLock, 200), ColorHelper.RGBConverter(colorNomal, 200));
                }
            }
            else
            {
                // Played stages show their accuracy and the rank GameStatistics gives for it.
                sub = "Accurate   <b>" + stage.accurate + "</b><size=10> %</size>          Rank   <b>" + GameStatistics.GetRank(stage.accurate) + "</b>";
                stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorNomal, 200) + ">" + sub.ToUpper() + "</color>";
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(stage.nameSub))
            {
                stageName.color = colorLock;
                stageNumber.color = colorLock;
                sub = stage.nameSub;
                stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorLock, 200) + ">" + sub.ToUpper() + "</color>";
            }
            else if (stage.unlockType == UnlockType.VideoAd)
            {
                stageNumber.color = colorLock;
                stageName.color = colorLock;
                sub = "Watch a video to unlock!";
                stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorLock, 200) + ">" + sub.ToUpper() + "</color>";
            }
            else if (string.IsNullOrEmpty(stageSubName.text))
            {
                stageName.color = colorLock;
                stageNumber.color = colorLock;
                sub = GameManager.musicSlogan;
                stageSubName.text = "<color=#" + ColorHelper.RGBConverter(colorLock, 200) + ">" + sub.ToUpper() + "</color>";
            }
            else
            {
                // A row filled unlocked before keeps its subtitle, in the lock colour.
                stageName.color = colorLock;
                stageNumber.color = colorLock;
                stageSubName.text = stageSubName.text.Replace(ColorHelper.RGBConverter(colorNomal, 200), ColorHelper.RGBConverter(colorLock, 200));
            }
        }

        if (starSprites.Length > 0)
        {
            // stars indexes the sprite array directly, so it has to stay within its length.
            stageRank.sprite = starSprites[stage.stars];
        }

        if (iconImage)
        {
            // Locked video-unlock stages get the video icon in normal colours, except at index 0,
            // which shows as locked.
            if (stage.unlock == 1)
            {
                iconImage.sprite = iconPlay;
                iconImage.color = colorNomal;
                iconImage.material = materialAppdative;
            }
            else if (stage.unlockType == UnlockType.VideoAd && stage.index > 0)
            {
                iconImage.sprite = iconVideo;
                iconImage.color = colorNomal;
                iconImage.material = materialAppdative;
            }
            else
            {
                iconImage.sprite = iconLock;
                iconImage.color = colorLock;
                iconImage.material = materialNormal;
            }
        }

        if (backgroundLock)
        {
            // The background follows the same three cases as the icon, and video-unlock rows get
            // colorSuggest.
            if (stage.unlock == 1)
            {
                backgroundLock.gameObject.SetActive(false);
                backgroundLock.color = colorNomal;
                backgroundNormal.gameObject.SetActive(true);
                backgroundNormal.color = colorNomal;
            }
            else if (stage.unlockType == UnlockType.VideoAd && stage.index > 0)
            {
                backgroundLock.gameObject.SetActive(false);
                backgroundLock.color = colorLock;
                backgroundNormal.gameObject.SetActive(true);
                backgroundNormal.color = colorSuggest;
            }
            else
            {
                backgroundLock.gameObject.SetActive(true);
                backgroundLock.color = colorLock;
                backgroundNormal.gameObject.SetActive(false);
                backgroundNormal.color = colorNomal;
            }
        }

        // Placeholder rows, with no id or an index of -1 or above 999, show "+" and the more icon.
        // This runs last so it overrides the number and icon set above.
        if (string.IsNullOrEmpty(stage.id) || stage.index == -1 || stage.index > 999)
        {
            stageNumber.text = "+";
            iconImage.sprite = iconMore;
        }
    }

    public void SetFocus()
    {
        if (buttonPlay) buttonPlay.Select();
        if (buttonScroll) buttonScroll.Select();

        // Focus changes the current stage only for a real stage, while the list is still and the
        // game is idle.
        if (stage.index >= 0 && stage.index < 9999 && !StageListView.isChanging && GameManager.GameStatus == GameStatus.IDLE)
        {
            FillData();
            StageListView.curStageView = this;
            GameManager.curStage = stage;
            GameManager.userData.lastPlayStage = GameManager.curStage.id;
            GameManager.LoadAudioClip(null);

            // The background colour follows the stage index.
            UIBackgroundColor.Set(stage.index);
        }
    }

    public void Edit()
    {
        {
            UIStageEdit.Show(stage);
        }
    }

    public void OnBeatScale(float scale = 1.1f, float timeAnimation = 0.25f)
    {
        if (gameObject.activeSelf)
        {
            UIAnimation.DoScale(scaleOnBeatTransform, scale, 0.25f, 0.01f, true);

            if (backgroundNormal != null)
            {
                // The fade dips to 0.8 over 0.1 seconds, then a second tween, delayed by 0.1
                // seconds, brings it back to full over 0.25 seconds.
                backgroundNormal.DOFade(0.8f, 0.1f);
                backgroundNormal.DOFade(1, 0.25f).SetDelay(0.1f);
            }
        }
    }
}
