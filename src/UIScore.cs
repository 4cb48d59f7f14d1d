using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game score panel: the score (GameStatistics.Score, pulsing when it changes), the combo,
/// the score multiplier and the short "Perfect" toast.
/// </summary>
public class UIScore : MonoBehaviour
{
    [SerializeField] private Text scoreText;
    [SerializeField] private Text comboText;
    [SerializeField] private Text scaleScoreText;
    [SerializeField] private Text perfectText;
    [SerializeField] private float maxScale = 1.5f;

    private int lastScore = -1;
    private const string PerfectId = "UIScore.perfect";

    public void Init()
    {
        lastScore = -1;
        UpdateScore();
        SetText(comboText, "");
        SetText(scaleScoreText, "");
        ShowToastPerfect("", 0f);
    }

    private void Update()
    {
        UpdateScore();
    }

    private void UpdateScore()
    {
        if (lastScore == GameStatistics.Score) return;
        bool pulse = lastScore >= 0;
        lastScore = GameStatistics.Score;
        SetText(scoreText, lastScore.ToString());
        if (pulse && scoreText) UIAnimation.DoScale(scoreText.transform, 1.1f, 0.2f, 0f, true);
    }

    /// <summary>Shows the combo from 2 on, pulsing bigger by scale per combo (up to maxScale).</summary>
    public void SetComboScaleAnimation(int combo, float scale)
    {
        UpdateScore();
        if (combo > 1)
        {
            SetText(comboText, "x" + combo);
            if (comboText) UIAnimation.DoScale(comboText.transform, Mathf.Min(1f + combo * scale, maxScale), 0.2f, 0f, true);
        }
        else
        {
            SetText(comboText, "");
        }
    }

    /// <summary>Shows the score multiplier (scaleScore + 1) while above 1, pulsing by scale per step.</summary>
    public void SetScaleScoreScaleAnimation(int combo, int scaleScore, float scale)
    {
        if (scaleScore > 0)
        {
            SetText(scaleScoreText, "x" + (scaleScore + 1));
            if (scaleScoreText) UIAnimation.DoScale(scaleScoreText.transform, Mathf.Min(1f + scaleScore * scale, maxScale), 0.2f, 0f, true);
        }
        else
        {
            SetText(scaleScoreText, "");
        }
    }

    /// <summary>Shows text for time seconds; an empty text clears it at once.</summary>
    public void ShowToastPerfect(string text, float time)
    {
        DOTween.Kill(PerfectId);
        SetText(perfectText, text);
        if (string.IsNullOrEmpty(text) || !perfectText) return;
        UIAnimation.DoScale(perfectText.transform, 1.2f, 0.2f, 0f, true);
        DOVirtual.DelayedCall(time, () => SetText(perfectText, "")).SetId(PerfectId);
    }

    private static void SetText(Text text, string value)
    {
        if (text) text.text = value;
    }
}
