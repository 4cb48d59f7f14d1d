/*
 * Wraps the RhythmTool and RhythmEventProvider found on the same GameObject behind static calls,
 * so other code can load, play, pause, stop and repitch a clip through the most recently awakened
 * controller. Awake caches that controller and its components. Start subscribes to the
 * song-loaded, song-ended, beat and onset events and wires up the music toggle and latency slider.
 * Beats are passed on unchanged through OnBeatHandle, while onsets must pass a rank and strength
 * filter before reaching OnSetHandle. Init, Play, Stop, Pause and SetPitch dereference the cached
 * instance, so Awake must have run before they are called.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class MusicController : MonoBehaviour
{
    [SerializeField]
    private UIToggle musicToggle;

    [SerializeField]
    private UISlider latencySlider;

    [SerializeField]
    private float latencyExtend = 0.125f;

    /// <summary>
    /// Holds the last value read by IsRealPlaying; it is static so that static getter can write it.
    /// </summary>
    private static bool isRealPlaying;
    private bool isFakePlaying;

    /// <summary>
    /// Registered on the music toggle in Start: turning the toggle on fades the rhythm tool in, and
    /// turning it off fades it out.
    /// </summary>
    void ToggleMusic(bool isOn)
    {
        if (isOn)
        {
            rhythmTool.FadeIn(null, 1f, 0.125f);
        }
        else
        {
            rhythmTool.FadeOut(null, 0.5f);
        }
    }

    /// <summary>
    /// Effective latency handed to RhythmTool.Play, equal to the slider value plus latencyExtend.
    /// </summary>
    public static float latency { get; set; }

    /// <summary>
    /// Reads the slider's ScaleValue rather than the argument and saves that under "latency", then
    /// adds latencyExtend; a slider value of 0.1 with the default extend stores 0.1 and sets
    /// latency to 0.225.
    /// </summary>
    void OnLatencyChanged(float value)
    {
        latency = latencySlider.ScaleValue;
        PlayerPrefs.SetFloat("latency", latency);
        PlayerPrefs.Save();
        latency += latencyExtend;
    }

    RhythmTool rhythmTool { get; set; }

    RhythmEventProvider rhythmEvent { get; set; }

    AudioClip audioClip { get; set; }

    Action onSongLoaded { get; set; }

    public Action onSongEnd { get; set; }

    public static event Action<Beat> OnBeatHandle;
    public static event Action<OnsetType, Onset> OnSetHandle;

    /// <summary>
    /// An onset with rank below onSetMinRank is kept only if its strength lies within
    /// onSetMinStrength to onSetMaxStrength; see OnSet.
    /// </summary>
    [Header("OnSet Config")]
    [SerializeField]
    [Range(1, 5)]
    private float onSetMinRank = 3;

    [SerializeField]
    [Range(0, 10)]
    private float onSetMinStrength = 5;

    [SerializeField]
    [Range(5, 20)]
    private float onSetMaxStrength = 20;

    /// <summary>
    /// Reads the live playing state of the real audio source and caches it, and returns false while
    /// no controller with a RhythmTool exists.
    /// </summary>
    public static bool IsRealPlaying
    {
        get
        {
            if (instance != null && instance.rhythmTool != null)
            {
                isRealPlaying = instance.rhythmTool.audioSourceReal.isPlaying;
                return isRealPlaying;
            }

            return false;
        }
    }

    public bool IsFakePlaying
    {
        get
        {
            if (instance != null && instance.rhythmTool != null)
            {
                isFakePlaying = instance.rhythmTool.audioSourceFake.isPlaying;
                return isFakePlaying;
            }

            return false;
        }
    }

    /// <summary>
    /// Returns -1 when no controller or tool exists, whereas TimeReal returns 0 in that case.
    /// </summary>
    public float TimeFake
    {
        get
        {
            if (instance != null && instance.rhythmTool != null)
            {
                return instance.rhythmTool.audioSourceFake.time;
            }

            return -1;
        }
    }

    public static float TimeReal
    {
        get
        {
            if (instance != null && instance.rhythmTool != null)
            {
                return instance.rhythmTool.audioSourceReal.time;
            }

            return 0;
        }
    }

    /// <summary>
    /// Passes through to RhythmTool.songLoaded; the setter does nothing when no controller or tool
    /// is available.
    /// </summary>
    public bool SongIsLoaded
    {
        get
        {
            if (instance != null && instance.rhythmTool != null)
            {
                return instance.rhythmTool.songLoaded;
            }
            return false;
        }
        set
        {
            if (instance != null && instance.rhythmTool != null)
            {
                instance.rhythmTool.songLoaded = value;
            }
        }
    }

    /// <summary>
    /// Assigned in Awake, so each newly awakened controller replaces the previous one.
    /// </summary>
    static MusicController instance { get; set; }

    /// <summary>
    /// Unlike the properties above, these two have no fallback value and need an instance that
    /// holds a RhythmTool.
    /// </summary>
    public AudioSource AudioSourceReal
    {
        get
        {
            return instance.rhythmTool.audioSourceReal;
        }
    }

    public AudioSource AudioSourceFake
    {
        get
        {
            return instance.rhythmTool.audioSourceFake;
        }
    }

    /// <summary>
    /// Registers this controller as the static instance and fetches RhythmTool and
    /// RhythmEventProvider from the same GameObject if they are not already set.
    /// </summary>
    void Awake()
    {
        instance = this;

        if (rhythmTool == null)
        {
            rhythmTool = GetComponent<RhythmTool>();
        }

        if (rhythmEvent == null)
        {
            rhythmEvent = GetComponent<RhythmEventProvider>();
        }
    }

    void Start()
    {
        // Without a provider, SongLoaded never fires, so the callback stored by Init for a new
        // clip is never run, and the beat and onset events stay silent.
        if (rhythmEvent != null)
        {
            rhythmEvent.SongLoaded += SongLoaded;
            rhythmEvent.SongEnded += SongEnded;
            rhythmEvent.OnBeat += OnBeat;
            rhythmEvent.OnSet += OnSet;
        }

        if (musicToggle)
        {
            musicToggle.OnChangedAction(ToggleMusic);
        }
        else
        {
            Debug.LogWarning("[MusicController] musicToggle NOT FOUND!");
        }

        // With the default saved value of 0.125 and the default extend of 0.125, latency starts at
        // 0.25.
        if (latencySlider)
        {
            latency = PlayerPrefs.GetFloat("latency", 0.125f);
            latencySlider.ScaleValue = latency;
            latency += latencyExtend;
            latencySlider.OnChangedAction(OnLatencyChanged);
        }
        else
        {
            Debug.LogWarning("[MusicController] latencySlider NOT FOUND!");
        }
    }

    /// <summary>
    /// Onsets at or above the minimum rank always pass, and lower-rank onsets pass only within the
    /// strength range; with the defaults, rank 2 at strength 4 is dropped, rank 2 at strength 8
    /// passes, and rank 3 at strength 30 passes.
    /// </summary>
    void OnSet(OnsetType type, Onset onset)
    {
        if (onset.rank < onSetMinRank)
        {
            if (onset.strength > onSetMaxStrength || onset.strength < onSetMinStrength)
            {
                return;
            }
        }

        OnSetHandle?.Invoke(type, onset);
    }

    void OnBeat(Beat beat)
    {
        OnBeatHandle?.Invoke(beat);
    }

    /// <summary>
    /// Loads the clip through the instance; once loading completes it starts playback with the
    /// given loop flag if autoPlay is set, then calls actionOnDone.
    /// </summary>
    public static void Init(Action actionOnDone, AudioClip clip, bool autoPlay = true, bool loop = true)
    {
        instance.Init(() =>
        {
            if (autoPlay)
            {
                Play(loop: loop);
            }

            actionOnDone?.Invoke();
        }, clip);
    }
    
    /// <summary>
    /// Clips are compared only by name. A new name starts a fresh load and keeps actionOnDone until
    /// SongLoaded runs it, while the same name skips loading and calls actionOnDone right away.
    /// </summary>
    void Init(Action actionOnDone, AudioClip clip, float fadeTime = 0.25f)
    {
        if (audioClip == null || audioClip.name != clip.name)
        {
            audioClip = clip;
            SongIsLoaded = false;
            onSongLoaded = actionOnDone;
            rhythmTool.Init(audioClip, fadeTime, false, false, false);
        }
        else if (audioClip != null && audioClip.name == clip.name)
        {
            actionOnDone?.Invoke();
        }
        else
        {
            Stop(() => { actionOnDone?.Invoke(); }, false, 0.25f);
        }
    }

    void SongLoaded()
    {
        onSongLoaded?.Invoke();
    }

    /// <summary>
    /// onSongEnd runs only once, because it is cleared after it runs, so callers must assign it
    /// again for each song.
    /// </summary>
    void SongEnded()
    {
        if (onSongEnd != null)
        {
            onSongEnd();
            onSongEnd = null;
        }
    }
    
    /// <summary>
    /// Does nothing while the tool is already playing. It passes 1 when there is no toggle or the
    /// toggle is on, otherwise 0, along with the current latency. actionOnLatency runs from the
    /// callback handed to RhythmTool.Play; if no latency slider is assigned it logs an error first
    /// and still runs.
    /// </summary>
    public static void Play(float time = 0, bool loop = false, float fadeTime = 0.5f, float delayRealAudio = 0, Action actionOnLatency = null)
    {
        if (!instance.rhythmTool.isPlaying)
        {
            void OnDone(bool onDone)
            {
                if (actionOnLatency != null)
                {
                    if (instance.latencySlider == null)
                    {
                        Debug.LogError("[MusicController] Latency Slider NOT FOUND!");
                    }

                    actionOnLatency();
                }
            }

            instance.rhythmTool.Play(OnDone, loop, time,
                instance.musicToggle == null ? 1 : instance.musicToggle.isOn ? 1 : 0, fadeTime, delayRealAudio, latency);
        }
    }

    public static void Stop(Action actionOnDone, bool pitch = true, float fadeTime = 1.5f)
    {
        instance.rhythmTool.Stop(actionOnDone, pitch, fadeTime);
    }

    /// <summary>
    /// Passing false resumes playback through UnPause instead of pausing.
    /// </summary>
    public static void Pause(bool pause = true)
    {
        if (pause)
        {
            instance.rhythmTool.Pause();
        }
        else
        {
            instance.rhythmTool.UnPause();
        }
    }

    public static void SetPitch(float pitch, float timeAnim = 0, TweenCallback<float> onUpdate = null)
    {
        instance.rhythmTool.SetPitch(pitch, timeAnim, onUpdate);
    }
}
