/*
 * Records rhythm taps against an MP3 and saves them as MIDI note times, with a slider-and-text
 * widget and a stream copy helper alongside. UIMidiMakerController takes a path from PickerHelper,
 * loads it as an AudioClip and readies MusicController before enabling Play. While playing, Update
 * advances its own clock, and each screen touch that misses the UI appends the current time to
 * timeNotesRunning. Stop merges taps that fall too close together. Save hands the list to
 * MidiUtils, and Load appends converted MIDI times to the same list. SliderValueController keeps a
 * 0..1 slider and a text field in step over a begin..end range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExampleConvert : MonoBehaviour {
    public AudioSource AudioSource;

    void Start() {
        Debug.Log("Time.realtimeSinceStartup " + Time.realtimeSinceStartup);
        var path = Application.persistentDataPath + "/convertedMp3.mp3";
        Debug.Log("pathfile " + path);
        // The two realtimeSinceStartup logs bracket this call, so their difference is the time
        // spent in it.
        EncodeMP3.convert(AudioSource.clip, path, 128);
        Debug.Log("Time.realtimeSinceStartup " + Time.realtimeSinceStartup);
    }
}

public static class Extensions {
    /// <summary>
    /// Reads up to 8192 bytes per pass and writes only the count actually read; the loop ends when
    /// Read returns 0 at end of stream. Neither stream is rewound or closed.
    /// </summary>
    public static void CopyTo(this Stream source, Stream target) {
        var buffer = new byte[0x2000];
        int cbRead;
        while ((cbRead = source.Read(buffer, 0, buffer.Length)) > 0)
            target.Write(buffer, 0, cbRead);
    }
}


/// <summary>
/// The slider holds a normalized position, assumed to be 0..1, and the text field holds the real
/// value; an edit to either one updates the other.
/// </summary>
public class SliderValueController : MonoBehaviour {
    [Header("Components")]
    [SerializeField] private Text txtBeginValue;
    [SerializeField] private Text txtEndValue;
    [SerializeField] private Slider sliderValue;
    [SerializeField] private InputField ifValue;

    [Header("Config")]
    [SerializeField] private string formatTime   = "{0:0.##}";

    private float beginValue;
    private float endValue;
    /// <summary>
    /// Receives the real value in begin..end, not the slider position.
    /// </summary>
    public  Action<float> onValueChanged;

    private void Awake() {
        sliderValue.onValueChanged.AddListener(sliderValueOnValueChanged);
        ifValue.onEndEdit.AddListener(ifValueOnEndEdit);
    }

    /// <summary>
    /// Maps the slider to the range, e.g. range 10..30 and slider 0.5 give 20, shown as "20".
    /// </summary>
    private void sliderValueOnValueChanged(float value) {
        var realValue = beginValue + value * (endValue - beginValue);
        var valueStr  = string.Format(formatTime, realValue);
        // When ifValueOnEndEdit moves the slider, this handler runs again; if the text already
        // matches, it returns here so the event is raised once, by the edit handler.
        if (!string.IsNullOrEmpty(ifValue.text) && ifValue.text == valueStr) {
            return;
        }

        ifValue.text = valueStr;
        onValueChanged?.Invoke(realValue);
    }

    private void ifValueOnEndEdit(string valueStr) {
        // Parsed with the current culture; text that is not a number is replaced by the slider's
        // value. Numbers outside the range are clamped, not rejected.
        float realValue;
        if (!float.TryParse(valueStr, out realValue)) {
            // Reverts the field to the value at the current slider position, without raising the
            // event.
            ifValue.text = string.Format(formatTime, beginValue + sliderValue.value * (endValue - beginValue));
            return;
        }
        realValue = Mathf.Clamp(realValue, beginValue, endValue);
        // Example: with range 0..120, typing 30 gives slider 0.25. Equal bounds give slider 0.
        var value = endValue > beginValue ? (realValue - beginValue) / (endValue - beginValue) : 0;
        // Retyping the value already shown leaves the slider where it is, so no event is raised.
        if (sliderValue.value == value) {
            return;
        }

        sliderValue.value = value;
        onValueChanged?.Invoke(realValue);
    }

    /// <summary>
    /// A begin greater than end is logged and ignored, keeping the old range. Equal bounds are
    /// accepted and map every value to begin.
    /// </summary>
    public void init(float _beginValue, float _endValue) {
        if (_beginValue > _endValue) {
            Debug.LogError("[SliderValueController] beginValue >= endValue");
            return;
        }

        beginValue            = _beginValue;
        endValue              = _endValue;
        txtBeginValue.text    = string.Format(formatTime, beginValue);
        txtEndValue.text      = string.Format(formatTime, endValue);
        // The slider only raises its handler if it was not already at 0; when it raises it, the
        // field shows begin and listeners get begin.
        sliderValue.value     = 0;
    }
    
    /// <summary>
    /// Returns the field's formatted text, not a recomputed value; an empty field reads as "0".
    /// </summary>
    public string getValueStr() {
        var valueStr = ifValue.text;
        return (string.IsNullOrEmpty(valueStr)) ? "0" : valueStr;
    }
    
    public float getValue() {
        // Convert.ToSingle parses with the current culture and throws FormatException on text that
        // is not a number.
        return Convert.ToSingle(getValueStr());
    }

    /// <summary>
    /// Uses the same path as a finished edit, so the value is clamped. For example, with range
    /// 0..60, setValue(75) shows "75", clamps to 60, moves the slider to 1, and the slider handler
    /// rewrites the text to "60".
    /// </summary>
    public void setValue(float newValue) {
        var newValueStr = string.Format(formatTime, newValue);
        if (!string.IsNullOrEmpty(ifValue.text) && ifValue.text == newValueStr) {
            return;
        }
        
        ifValue.text = newValueStr;
        ifValueOnEndEdit(ifValue.text);
    }
}


public class UIMidiMakerController : MonoBehaviour {
 /// <summary>
 /// Set before each picker request so the shared completion callback knows whether the returned
 /// path is audio or MIDI.
 /// </summary>
 [SerializeField] private PICKTYPE          pickType;
    [SerializeField] private InputField        ifMp3Url;
    [SerializeField] private InputField        ifMidiUrl;
    [SerializeField] private Button            btnOpenMp3;
    [SerializeField] private Button            btnOpenMidi;
    [SerializeField] private Button            btnPlay;
    [SerializeField] private Button            btnPause;
    [SerializeField] private Button            btnStop;
    [SerializeField] private Button            btnSaveMidi;
    [SerializeField] private Button            btnLoadMidi;
    [SerializeField] private TimePlayerController timePlayerController;

    /// <summary>
    /// Neighbouring note times at most this many seconds apart are merged by MergeNote.
    /// </summary>
    private float       minDeltaTime = 0.1f;
    private bool        isLoaded;
    private bool        isRunning;
    /// <summary>
    /// Seconds of playback summed from frame times. This clock, not the audio position, stamps the
    /// taps and drives the time bar.
    /// </summary>
    private float       timeRunning;
    private float       audioTime;
    /// <summary>
    /// Recorded note times in seconds. It is null until audio initialization or a MIDI load creates
    /// it.
    /// </summary>
    private List<float> timeNotesRunning;

    public GameBase.FileUtils.File mp3File;

    private AudioClip audioClip;

    private void Awake() {
        btnOpenMp3.onClick.AddListener(btnOpenMp3OnClick);
        btnPlay.onClick.AddListener(btnPlayOnClick);
        btnPause.onClick.AddListener(btnPauseOnClick);
        btnStop.onClick.AddListener(btnStopOnClick);
        btnSaveMidi.onClick.AddListener(btnSaveMidiOnClick);
        btnLoadMidi.onClick.AddListener(btnLoadMidiOnClick);

        // These are static events, so OnDestroy removes the handlers; otherwise they would keep
        // calling into a destroyed component.
        PickerHelper.OnPickCompleted += OnPickerCompleted;
        PickerHelper.OnPickFailed    += OnPickerFailed;
    }

    private void OnDestroy() {
        PickerHelper.OnPickCompleted -= OnPickerCompleted;
        PickerHelper.OnPickFailed    -= OnPickerFailed;
    }

    private void Update() {
        if (!isRunning)
            return;

        timeRunning += Time.deltaTime;
       
        // Only touch input is read while recording.
        processForMobile();
       
        timePlayerController.setCurrTime(timeRunning);
        // Reaching the clip length ends the take the same way the Stop button does, including
        // merging notes.
        if (timeRunning >= audioTime) {
            btnStopOnClick();
        }
    }

    private void btnOpenMp3OnClick() {
        pickType = PICKTYPE.MP3;
        PickerHelper.PickFile("Select MP3 file", "audio/*");
    }

    private void OnPickerFailed(string data) {
        Debug.Log("OnPickerFailed");
    }

    /// <summary>
    /// An empty result is ignored.
    /// </summary>
    private void OnPickerCompleted(string data) {
        if (!string.IsNullOrEmpty(data)) {
            if (pickType == PICKTYPE.MP3) {
                mp3File       = GameBase.FileUtils.Convert(data);
                ifMp3Url.text = mp3File.filePath;
                // The MIDI path is derived beside the audio file, e.g. folder "/a" and id "song"
                // give "/a/song.mid.bytes".
                ifMidiUrl.text = mp3File.fileFolder + "/" + mp3File.id +
                                 ".mid.bytes";

                loadAudio();
                
            }
            else if (pickType == PICKTYPE.MIDI) {
                ifMidiUrl.text = data;
            }

            Debug.Log("OnPickerCompleted");
        }
    }

    private void loadAudio() {
        // Status 1 with a non-null clip counts as success. On failure Play is disabled, but the
        // previous audioClip is kept.
        WWWHelper.LoadFile<AudioClip>((status, _audioClip) => {
            if (status == 1 && _audioClip != null) {
                audioClip           = _audioClip;
                audioClip.name      = mp3File.id;
                audioTime           = audioClip.length;
                timePlayerController.init(audioTime);
                
                // Play is enabled only once MusicController finishes initializing. This callback
                // also replaces timeNotesRunning, dropping notes from any earlier file.
                MusicController.Init(() => {
                    isLoaded               = true;
                    btnPlay.interactable   = isLoaded;
                    timeNotesRunning       = new List<float>();
                }, audioClip);
            }
            else {
                Debug.Log("Cannot load Audio");
                isLoaded             = false;
                btnPlay.interactable = isLoaded;
            }
        }, ifMp3Url.text);
    }
    
    private void btnPlayOnClick() {
        if (audioClip == null) {
            Debug.LogWarning("[btnPlayOnClick] audioClip == null");
            return;
        }
        
        if (isRunning) {
            Debug.Log("[btnPlayOnClick] isRunning");
            return;
        }

        // isRunning and the clock are set in the completion callback, so recording starts from 0
        // when MusicController reports playback has begun.
        MusicController.Play(0,false,0,0,()=>
        {
            isRunning   = true;
            timeRunning = 0;
        });
    }
    
     
    /// <summary>
    /// The button label is what tells paused apart from stopped: Pause sets it to "Resume", and
    /// Stop sets it back.
    /// </summary>
    private void btnPauseOnClick() {
        if (audioClip == null) {
            Debug.LogWarning("[btnPlayOnClick] audioClip == null");
            return;
        }


        if (MusicController.IsRealPlaying) {
            MusicController.Pause();
            isRunning                                           = false;
            btnPause.GetComponentInChildren<Text>().text = "Resume";
        }
        // Resumes only what Pause held; with nothing playing or paused there is nothing to resume.
        else if (btnPause.GetComponentInChildren<Text>().text == "Resume") {
            MusicController.Pause(false);
            isRunning                                           = true;
            btnPause.GetComponentInChildren<Text>().text = "Pause";
        }
    }

    private void btnStopOnClick() {
        if (audioClip == null) {
            Debug.LogWarning("[btnPlayOnClick] audioClip == null");
            return;
        }

        MusicController.Stop(null, true, 1.5f);
        isRunning = false;
        btnPause.GetComponentInChildren<Text>().text = "Pause";
        timePlayerController.setCurrTime(0f);

        // Play does not clear the list, so successive takes accumulate and are merged together on
        // each stop.
        timeNotesRunning = MergeNote(timeNotesRunning);
    }

    /// <summary>
    /// Sorts the list in place and returns the same instance.
    /// </summary>
    private List<float> MergeNote(List<float> notes) {
        // merge note Min Delta T
        notes.Sort();
        for (int i = 0; i < notes.Count - 1; i++) {
            var n0 = notes[i];
            var n1 = notes[i + 1];
            // A close pair is replaced by its average at index i. i-- then rechecks the new value
            // against the next note. For example, 1.0, 1.05, 1.12 becomes 1.025, 1.12 and then
            // 1.0725.
            if (n1 - n0 <= minDeltaTime) {
                var n = (n1 + n0) / 2;
                notes.Remove(n0);
                notes.Remove(n1);
                notes.Insert(i, n);

                // From i == 0 this goes to -1, and the loop increment brings it back to 0.
                i--;
            }
        }

        return notes;
    }

    /// <summary>
    /// Refuses while recording, with a blank path, or with no notes; the outcome is only logged.
    /// </summary>
    private void btnSaveMidiOnClick() {
        if (isRunning) {
            Debug.Log("[btnSaveMidiOnClick] isRunning");
            return;
        }

        if (string.IsNullOrEmpty(ifMidiUrl.text.Trim())) {
            Debug.Log("[btnSaveMidiOnClick] please input Midi url");
            return;
        }

        if (timeNotesRunning == null || timeNotesRunning.Count == 0) {
            Debug.Log(
                    "[btnSaveMidiOnClick] timeNotesRunning == null || timeNotesRunning.Count == 0");
            return;
        }

        // The one list of times is passed as a one-element array.
        var notes = MidiUtils.convertToNoteDatas(new[] { timeNotesRunning });
        MidiUtils.NoteDataToFileMidi(((isDone) => {
            if (isDone) {
                Debug.Log("[btnSaveMidiOnClick] save midi ok => " + ifMidiUrl.text);
            }
            else {
                Debug.Log("[btnSaveMidiOnClick] save midi not ok");
            };
        }), ifMidiUrl.text, notes);
    }

    /// <summary>
    /// Loaded times are appended to whatever is already recorded, so a MIDI file can be extended
    /// with new taps.
    /// </summary>
    private void btnLoadMidiOnClick() {
        if (string.IsNullOrEmpty(ifMidiUrl.text.Trim())) {
            Debug.Log("[btnLoadMidiOnClick] please input Midi url");
            return;
        }

        StartCoroutine(MidiHelper.DoLoadMidiOffline((s, notes) => {
            if (s == 1 && notes != null && notes.Any()) {
                var newNotes = MidiUtils.convertNoteDatasToFloat(notes);
                if (timeNotesRunning == null) {
                    timeNotesRunning = new List<float>();
                }
                timeNotesRunning.AddRange(newNotes);

                // A larger count means the list held notes before this load, so the combined list
                // is sorted and merged; a load into an empty list is kept as converted.
                if (timeNotesRunning.Count > newNotes.Count) {
                    timeNotesRunning = MergeNote(timeNotesRunning);
                }
            }
            else {
                Debug.LogWarning("[btnLoadMidiOnClick] cannot load midi!");
            }
        },ifMidiUrl.text));
    }

    private void processForEditor() {
        if (Input.GetMouseButtonDown(0) &&
            !EventSystem.current.IsPointerOverGameObject()) {
            mouseDown();
        }
    }
    
    /// <summary>
    /// Only the first touch is read, and only in its Began phase, so a held finger counts once;
    /// touches over UI elements such as the buttons are not recorded.
    /// </summary>
    private void processForMobile() {
        if (Input.touchCount > 0) {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began &&
                !EventSystem.current.IsPointerOverGameObject(touch.fingerId)) {
                mouseDown();
            }
        }
    }

    private void mouseDown() {
        // Relies on timeNotesRunning having been created by loadAudio's Init callback or by a MIDI
        // load.
        timeNotesRunning.Add(timeRunning);
        MidiEditor.ParticleController.instance.showPerfect();
    }
    
}
