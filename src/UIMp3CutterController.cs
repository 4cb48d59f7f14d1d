/*
 * Trims an audio file to a span and encodes that span as MP3. A picked path is loaded as an
 * AudioClip, and the two SliderValueController widgets are set to span 0..clip length. Their
 * change events feed beginTrimTime and endTrimTime, and each handler pushes the other bound so
 * begin never exceeds end. Play previews from begin, and Update stops playback once
 * MusicController's position reaches end. Trim rounds both bounds, builds an output name from
 * them, makes a subclip and runs the EncodeMP3 coroutine behind a loading overlay.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Melderia.Libs;


public class UIMp3CutterController : MonoBehaviour {
    private                PICKTYPE  pickType;
    [SerializeField] private InputField        ifMp3Url;
    [SerializeField] private Button            btnOpenMp3;
    [SerializeField] private Button            btnPlay;
    [SerializeField] private Button            btnPause;
    [SerializeField] private Button            btnStop;
    [SerializeField] private Button            btnStartTrim;
    [SerializeField] private TimePlayerController timePlayerController;
    [SerializeField] private SliderValueController beginValue;
    [SerializeField] private SliderValueController endValue;
    [SerializeField] private Mp3Helper.UILoadingController UILoading;
    [SerializeField] private Text LengMp3Cutted;

    /// <summary>
    /// Output folder on Android; in the editor the result is written next to the source file.
    /// </summary>
    private string saveFolderPathAndroid = "/storage/emulated/0/MeldeRia/Mp3Cutter/";

    private bool        isLoaded;
    private float       audioTime;
    /// <summary>
    /// Trim bounds in seconds, set only through the slider handlers and rounding in
    /// btnStartTrimOnClick.
    /// </summary>
    private float       beginTrimTime;
    private float       endTrimTime;

    public GameBase.FileUtils.File mp3File;

    private AudioClip audioClip;

    private void Awake() {
        btnOpenMp3.onClick.AddListener(btnOpenMp3OnClick);
        btnPlay.onClick.AddListener(btnPlayOnClick);
        btnPause.onClick.AddListener(btnPauseOnClick);
        btnStop.onClick.AddListener(btnStopOnClick);
        btnStartTrim.onClick.AddListener(btnStartTrimOnClick);
        
        PickerHelper.OnPickCompleted += OnPickerCompleted;
        PickerHelper.OnPickFailed    += OnPickerFailed;
        beginValue.onValueChanged    += beginValueOnValueChanged;
        endValue.onValueChanged      += endValueOnValueChanged;
    }

    private void OnDestroy() {
        PickerHelper.OnPickCompleted -= OnPickerCompleted;
        PickerHelper.OnPickFailed    -= OnPickerFailed;
    }

    /// <summary>
    /// Uses the player's reported position rather than a frame-time clock.
    /// </summary>
    private void Update() {
        if (!MusicController.IsRealPlaying)
            return;

        var time = MusicController.TimeReal;
        timePlayerController.setCurrTime(time);
        if (time >= endTrimTime) {
            btnStopOnClick();
        }
    }

    private void OnPickerFailed(string data) {
        Debug.Log("OnPickerFailed");
    }

    /// <summary>
    /// Picking a new file deletes the previously picked file at mp3File.filePath, if it exists,
    /// before replacing mp3File.
    /// </summary>
    private void OnPickerCompleted(string data) {
        if (!string.IsNullOrEmpty(data)) {
            if (pickType == PICKTYPE.MP3) {
                if (mp3File != null && !string.IsNullOrEmpty(mp3File.filePath) &&
                    System.IO.File.Exists(mp3File.filePath)) {
                    System.IO.File.Delete(mp3File.filePath);
                }
                
                mp3File       = GameBase.FileUtils.Convert(data);
                ifMp3Url.text = mp3File.filePath;

                loadAudio();
            }

            Debug.Log("OnPickerCompleted");
        }
    }

    private void btnOpenMp3OnClick() {
        pickType = PICKTYPE.MP3;
        PickerHelper.PickFile("Select MP3 file", "audio/*", true);
    }

    private void btnPlayOnClick() {
        if (audioClip == null) {
            Debug.LogWarning("[btnPlayOnClick] audioClip == null");
            UIToast.ShowNotice("Please choose one audio to play!");
            return;
        }
        
        if (MusicController.IsRealPlaying){
            Debug.Log("[btnPlayOnClick] isRunning");
            UIToast.ShowNotice("Audio is Running!");
            return;
        }
        
        Debug.Log("[btnPlayOnClick] play from " + beginTrimTime + " to " + endTrimTime);
        if (endTrimTime - beginTrimTime <= 0) {
            Debug.Log("Time to play not correct");
            UIToast.ShowNotice("Time to play not correct");
            return;
        }
        
        // Only the start is passed; the end is enforced by Update.
        MusicController.Play(beginTrimTime, false, 0, 0);
    }

    private void btnPauseOnClick() {
        if (audioClip == null) {
            Debug.LogWarning("[btnPlayOnClick] audioClip == null");
            UIToast.ShowNotice("No audio to pause!");
            return;
        }

        if (MusicController.IsRealPlaying) {
            MusicController.Pause();
            btnPause.GetComponentInChildren<Text>().text = "Resume";
        }
        else {
            // Any state other than playing is treated as paused, so the label returns to "Pause".
            MusicController.Pause(false);
            btnPause.GetComponentInChildren<Text>().text = "Pause";
        }
    }

    private void btnStopOnClick() {
        // Update calls this only while playing, so its stop at endTrimTime passes this check.
        if (audioClip == null || !MusicController.IsRealPlaying) {
            Debug.LogWarning("[btnPlayOnClick] No audio is playing");
            UIToast.ShowNotice("No audio is playing!");
            return;
        }

        MusicController.Stop(null, false, 0f);
    }

    private void btnStartTrimOnClick() {
        Debug.Log("btnStartTrimOnClick");
        if (endTrimTime - beginTrimTime <= 0) {
            Debug.Log("Time to trim not correct");
            UIToast.ShowNotice("Time to trim not correct");
            return;
        }

        // Only the editor and Android get an output folder; other platforms stop here.
        var pathFile = "";
        if (Application.isEditor) {
            pathFile = mp3File.fileFolder + "/";
        }
        else if (Application.platform == RuntimePlatform.Android) {
            pathFile = saveFolderPathAndroid;
        }
        else {
            UIToast.ShowNotice("No support for this platform!");
            return;
        }

        // Rounds to two decimals so the file name and the cut use the same bounds, e.g. 12.3456
        // becomes 12.35. The rounded values are written back to the fields.
        beginTrimTime = (float) Math.Round(beginTrimTime, 2);
        endTrimTime   = (float) Math.Round(endTrimTime, 2);
        
        // For example, file name "song" with 12.35 to 40 gives "song_F12.35T40L27.65". The numbers
        // are formatted with the current culture.
        pathFile = pathFile +
                   mp3File.fileName +
                   "_F" + beginTrimTime +
                   "T" + endTrimTime +
                   "L" + string.Format("{0:0.##}", endTrimTime - beginTrimTime);
        
        Debug.Log("pathFile " + pathFile);
        // The clip handed to the encoder is built from the rounded bounds.
        var audioClipCropped = audioClip.MakeSubclip(beginTrimTime, endTrimTime);

        // The overlay is hidden in the coroutine's completion callback; the finish notice does not
        // depend on the callback's argument.
        UILoading.show(true);
        Debug.Log("Before convert realtimeSinceStartup " + Time.realtimeSinceStartup);
        StartCoroutine(EncodeMP3.convert((onDone => {
            UILoading.show(false);
            Debug.Log("After convert realtimeSinceStartup " + Time.realtimeSinceStartup);
            UIToast.ShowNotice("Trim audio finished!");
        }), audioClipCropped, pathFile, 128));
    }

    /// <summary>
    /// Moving begin past end pushes end up to match. setValue on endValue then raises
    /// endValueOnValueChanged, where end is no longer below begin, so the two handlers do not
    /// bounce. For example, end 20 and begin 25 give end 25 and length 0.
    /// </summary>
    private void beginValueOnValueChanged(float value) {
        beginTrimTime = value;
        if (beginTrimTime > endTrimTime) {
            endTrimTime = beginTrimTime;
            endValue.setValue(beginTrimTime);
        }
        
        LengMp3Cutted.text = "Leng Mp3 after cutted from " + beginValue.getValueStr() +
                             " to " + endValue.getValueStr() + " is " +
                             string.Format("{0:0.##}", endTrimTime - beginTrimTime);
    }

    /// <summary>
    /// Mirrors the begin handler: moving end below begin pulls begin down to it.
    /// </summary>
    private void endValueOnValueChanged(float value) {
        endTrimTime = value;
        if (endTrimTime < beginTrimTime) {
            beginTrimTime = endTrimTime;
            beginValue.setValue(endTrimTime);
        }
      
        LengMp3Cutted.text = "Length Mp3 after cutted from " + beginValue.getValueStr() +
                             " to " + endValue.getValueStr() + " is " +
                             string.Format("{0:0.##}", endTrimTime - beginTrimTime);
    }

    /// <summary>
    /// Both range widgets are reset to 0..clip length before MusicController is initialized; Play
    /// is enabled only after Init's callback runs.
    /// </summary>
    private void loadAudio() {
        WWWHelper.LoadFile<AudioClip>((status, _audioClip) => {
            if (status == 1 && _audioClip != null) {
                audioClip           = _audioClip;
                audioClip.name      = mp3File.id;
                audioTime           = audioClip.length;
                timePlayerController.init(audioTime);
                beginValue.init(0,audioTime);
                endValue.init(0,audioTime);
                
                MusicController.Init(() => {
                    isLoaded               = true;
                    btnPlay.interactable   = isLoaded;
                },audioClip);
            }
            else {
                Debug.Log("Cannot load Audio");
                isLoaded             = false;
                btnPlay.interactable = isLoaded;
            }
        }, ifMp3Url.text);
    }

}
