/*
 * Drives the in-game header: it shows the stage name, wires play, pause, resume and back to
 * GameManager, and switches which of these buttons are visible. The button listeners only call
 * GameManager, and visibility changes only when Init or one of the On methods is called.
 * playButton, backButton and stageName are optional and null-checked, while pauseButton and
 * resumeButton must be assigned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIInGame : MonoBehaviour
{
    [SerializeField] private UIAnimation anim;

    [Header("Name of Stage")]
    [SerializeField] private Text stageName;

    [Header("Buttons")]
    [SerializeField] private Button playButton;
    /// <summary>
    /// An empty string means no sound is played for that button state.
    /// </summary>
    [SerializeField] private string playButtonSound = "";
    [SerializeField] private Button pauseButton;
    [SerializeField] private string pauseButtonSound = "";
    [SerializeField] private Button backButton;
    [SerializeField] private string backButtonSound = "ui_click";
    [SerializeField] private Button resumeButton;
    [SerializeField] private string resumeButtonSound = "";

    private void Awake()
    {
        if (playButton)
        {
            playButton.onClick.AddListener(() =>
            {
                GameManager.Play();
            });
        }
        pauseButton.onClick.AddListener(() =>
        {
            GameManager.Pause();
        });
        resumeButton.onClick.AddListener(() =>
        {
            GameManager.Resume();
        });
        if (backButton)
        {
            backButton.onClick.AddListener(() =>
            {
                GameManager.Back();
            });
        }
    }

    /// <summary>
    /// Hides every button before the show animation; a later OnReady call reveals the play button.
    /// </summary>
    public void Init(string nameOfStage, TweenCallback onStart, TweenCallback onDone)
    {
        if (stageName)
        {
            stageName.text = nameOfStage;
        }
        if (playButton)
        {
            playButton.gameObject.SetActive(false);
        }
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
        pauseButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(false);

        // onStart and onDone are passed through to UIAnimation.Show, together with a true flag.
        anim.Show(onStart, onDone, true);
    }

    /// <summary>
    /// The ready state shows only the play button.
    /// </summary>
    public void OnReady()
    {
        if (playButton)
        {
            playButton.gameObject.SetActive(true);
        }
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
        pauseButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(false);
    }

    public void OnPlay()
    {
        if (playButton)
        {
            playButton.gameObject.SetActive(false);
        }
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
        pauseButton.gameObject.SetActive(true);
        resumeButton.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(playButtonSound))
        {
            SoundController.Play(playButtonSound);
        }
    }
    /// <summary>
    /// The paused state shows back and resume, and hides play and pause.
    /// </summary>
    public void OnPause()
    {
        if (playButton)
        {
            playButton.gameObject.SetActive(false);
        }
        if (backButton)
        {
            backButton.gameObject.SetActive(true);
        }
        pauseButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(pauseButtonSound))
        {
            SoundController.Play(pauseButtonSound);
        }
    }
    /// <summary>
    /// The same layout as OnPlay, differing only in the sound played.
    /// </summary>
    public void OnResume()
    {
        if (playButton)
        {
            playButton.gameObject.SetActive(false);
        }
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
        pauseButton.gameObject.SetActive(true);
        resumeButton.gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(resumeButtonSound))
        {
            SoundController.Play(resumeButtonSound);
        }
    }
    /// <summary>
    /// Only starts the hide animation; the button visibility is left as it is.
    /// </summary>
    public void Hide(TweenCallback onDone = null)
    {
        anim.Hide(onDone);
    }
}
