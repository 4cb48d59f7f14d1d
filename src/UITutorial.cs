/*
 * Cycles through a serialized list of tutorial tips and shows the next one in an animated panel.
 * Get advances a wrapping index and records the chosen tip, while Show fills the image and texts
 * from that tip and plays the show animation. If the panel is already visible, Show hides it first
 * and refills it in the hide callback. TutorialTip holds one tip's sprite, title and content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITutorial : MonoBehaviour
{
    [SerializeField]
    private UIAnimation tutAnim;

    [SerializeField]
    private Image tutImage;

    [SerializeField]
    private Text tutTitle;

    [SerializeField]
    private Text tutContent;

    [SerializeField]
    private TutorialTip[] tutorials;

    private TutorialTip currentTutorial;
    private int indexTutorial = 0;

    public TutorialTip Get()
    {
        // An empty or missing list returns a fresh blank tip and leaves currentTutorial unchanged.
        if (tutorials == null || tutorials.Length == 0) return new TutorialTip();
        currentTutorial = tutorials[indexTutorial];
        indexTutorial++;
        // The index wraps: with three tips, successive calls return tips 0, 1, 2, then 0 again.
        if (indexTutorial >= tutorials.Length) indexTutorial = 0;
        return currentTutorial;
    }

    public void Show()
    {
        Get();
        if (tutAnim != null && currentTutorial != null)
        {
            if (tutAnim.status == UIAnimStatus.IsShow)
            {
                tutAnim.Hide(() =>
                {
                    if (tutImage) tutImage.sprite = currentTutorial.sprite;
                    if (tutTitle) tutTitle.text = currentTutorial.title;
                    if (tutContent) tutContent.text = currentTutorial.content;
                    tutAnim.Show();
                });
            }
            else
            {
                if (tutImage) tutImage.sprite = currentTutorial.sprite;
                if (tutTitle) tutTitle.text = currentTutorial.title;
                if (tutContent) tutContent.text = currentTutorial.content;
                tutAnim.Show();
            }
        }
    }

    public void Hide()
    {
        tutAnim.Hide();
    }
}

[Serializable]
public class TutorialTip
{
    public Sprite sprite;
    public string title = "";
    public string content = "";
}
