// Stand-in for RhythmTool (the code's own fork of the RhythmTool asset): analyses a song's samples
// (low / mid / high onsets, beats) over a few frames, then plays it through two AudioSources.
// audioSourceFake is muted and starts at once; the events of RhythmEventProvider follow it.
// audioSourceReal is the one heard: it starts delayRealAudio + latency seconds later, from the
// same song time, so the events lead the heard music by that latency. Fades, pitch glides and
// delays run on unscaled time, as audio does.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class RhythmTool : MonoBehaviour
{
    private const int FrameSize = 1024;        // samples per analysis frame (hop)
    private const int FftSize = 2 * FrameSize; // each frame's spectrum spans two frames, centred on it
    private const int FramesPerUpdate = 4096;

    public AudioSource audioSourceReal;
    public AudioSource audioSourceFake;
    /// <summary>Kept as set; the whole clip is always analysed before SongLoaded.</summary>
    public bool preAnalyze;
    public bool songLoaded;

    public Analysis low { get; private set; }
    public Analysis mid { get; private set; }
    public Analysis high { get; private set; }

    public event Action SongLoaded;
    /// <summary>Analysis progress in percent (0..100).</summary>
    public event Action<float> AnalyzeProcess;

    private AudioClip clip;
    private bool analyzing, autoPlayOnLoad, loopOnLoad;
    private int analyzedFrames, totalFrames;
    private float[] previous;
    private (int from, int to)[] bands;
    private readonly Dictionary<int, Beat> beats = new Dictionary<int, Beat>();

    private bool playing, paused, realStarted;
    private float pitch = 1f, realDelay, startTime, targetVolume = 1f, startFade;
    private Action<bool> onRealStarted;
    private int lastEventFrame = -1;

    private class Glide { public float from, to, duration, elapsed, pitchFrom; public bool pitchDown; public Action end; public TweenCallback<float> update; }
    private Glide fade, pitchGlide;

    public AudioClip audioClip { get { return clip; } set { Load(value, 0f, false, false); } }

    /// <summary>Playing (or about to start the heard source), not paused.</summary>
    public bool isPlaying { get { return playing && !paused; } }

    /// <summary>Seconds of one analysis frame.</summary>
    public float getFrameLength() { return clip != null ? FrameSize / (float)clip.frequency : 0f; }

    private void Awake() { Sources(); }

    private void Sources()
    {
        if (audioSourceReal == null) audioSourceReal = gameObject.AddComponent<AudioSource>();
        if (audioSourceFake == null || audioSourceFake == audioSourceReal) audioSourceFake = gameObject.AddComponent<AudioSource>();
        audioSourceReal.playOnAwake = audioSourceFake.playOnAwake = false;
        audioSourceFake.mute = true;
    }

    // ---- loading and analysis ----

    /// <summary>Stops the current song (fading it out over fadeTime) and analyses clip; SongLoaded follows.</summary>
    public void Init(AudioClip clip, float fadeTime, bool preAnalyze, bool autoPlay, bool loop)
    {
        this.preAnalyze = preAnalyze;
        Load(clip, fadeTime, autoPlay, loop);
    }

    private void Load(AudioClip newClip, float fadeTime, bool autoPlay, bool loop)
    {
        Sources();
        Stop(null, false, fadeTime);
        clip = newClip;
        autoPlayOnLoad = autoPlay;
        loopOnLoad = loop;
        songLoaded = false;
        low = new Analysis("low");
        mid = new Analysis("mid");
        high = new Analysis("high");
        beats.Clear();
        analyzing = clip != null;
        if (!analyzing) return;
        totalFrames = (clip.samples + FrameSize - 1) / FrameSize;
        analyzedFrames = 0;
        previous = new float[FftSize / 2];
        float hz = clip.frequency / (float)FftSize;
        int Bin(float f) { return Mathf.Clamp(Mathf.RoundToInt(f / hz), 1, FftSize / 2); }
        bands = new[] { (Bin(30), Bin(250)), (Bin(250), Bin(4000)), (Bin(4000), Bin(16000)) };
    }

    private void Analyze()
    {
        var block = new float[FftSize];
        var magnitudes = new float[FftSize / 2];
        Analysis[] analyses = { low, mid, high };
        int ch = clip.channels, end = Math.Min(totalFrames, analyzedFrames + FramesPerUpdate);
        for (; analyzedFrames < end; analyzedFrames++)
        {
            int first = analyzedFrames * FrameSize - FftSize / 2;
            for (int j = 0; j < FftSize; j++)
            {
                int f = first + j;
                float sum = 0;
                if (f >= 0 && f < clip.samples) for (int c = 0; c < ch; c++) sum += clip.data[f * ch + c];
                block[j] = sum / ch;
            }
            Stubs.Spectrum.Magnitudes(block, FFTWindow.Hanning, magnitudes);
            // A block running past the clip's end is cut off by its zero padding, which no flux may
            // read as an onset.
            bool cut = first + FftSize > clip.samples;
            for (int b = 0; b < 3; b++)
            {
                float flux = 0;
                for (int k = bands[b].from; k < bands[b].to && !cut; k++) flux += Math.Max(0f, magnitudes[k] - previous[k]);
                analyses[b].flux.Add(flux);
            }
            (previous, magnitudes) = (magnitudes, previous);
        }
        AnalyzeProcess?.Invoke(totalFrames == 0 ? 100f : 100f * analyzedFrames / totalFrames);
        if (analyzedFrames < totalFrames) return;

        analyzing = false;
        foreach (Analysis a in analyses) a.FindOnsets(getFrameLength());
        FindBeats();
        songLoaded = true;
        SongLoaded?.Invoke();
        foreach (RhythmEventProvider p in GetComponents<RhythmEventProvider>()) p.RaiseSongLoaded();
        if (autoPlayOnLoad) Play(null, loopOnLoad, 0f, 1f, 0f, 0f, 0f);
    }

    /// <summary>Tempo from the intervals between onsets (folded into 80..160 BPM), phase from the onset that
    /// most others fall in step with.</summary>
    private void FindBeats()
    {
        float frameLength = getFrameLength();
        var frames = new List<int>();
        foreach (int f in low.onsets.Keys.Concat(mid.onsets.Keys).Concat(high.onsets.Keys).OrderBy(f => f))
            if (frames.Count == 0 || f - frames[frames.Count - 1] > 2) frames.Add(f);
        if (frames.Count < 2) return;
        var votes = new float[82];
        for (int i = 0; i < frames.Count; i++)
            for (int j = i + 1; j < frames.Count && j <= i + 8; j++)
            {
                double b = 60.0 / ((frames[j] - frames[i]) * frameLength);
                while (b < 80) b *= 2;
                while (b >= 160) b /= 2;
                votes[(int)Math.Round(b) - 80] += 1f / (j - i);
            }
        int best = Array.IndexOf(votes, votes.Max());
        float weight = 0, sum = 0;
        for (int k = Math.Max(0, best - 1); k <= Math.Min(votes.Length - 1, best + 1); k++) { weight += votes[k]; sum += votes[k] * (80 + k); }
        float bpm = sum / weight;
        double period = 60.0 / bpm / frameLength;
        int phase = frames.OrderByDescending(o => frames.Count(f => { double d = ((f - o) % period + period) % period; return Math.Min(d, period - d) <= 1.5; })).First();
        for (double x = phase % period; x < totalFrames; x += period)
        {
            int index = (int)Math.Round(x);
            beats[index] = new Beat { index = index, time = index * frameLength, bpm = bpm };
        }
    }

    // ---- playback ----

    /// <summary>Plays from time: the fake source at once, the heard one after delayRealAudio + latency seconds,
    /// fading in to volume over fadeTime; onDone(true) when the heard source starts (false without a song).</summary>
    public void Play(Action<bool> onDone, bool loop, float time, float volume, float fadeTime, float delayRealAudio, float latency)
    {
        Sources();
        if (clip == null) { Debug.LogWarning("[RhythmTool] Play: no song loaded"); onDone?.Invoke(false); return; }
        CompleteFade();
        StopSources();
        playing = true;
        paused = realStarted = false;
        targetVolume = volume;
        startFade = fadeTime;
        startTime = time;
        onRealStarted = onDone;
        foreach (AudioSource s in new[] { audioSourceReal, audioSourceFake }) { s.clip = clip; s.loop = loop; s.pitch = pitch; s.time = time; }
        audioSourceReal.volume = fadeTime > 0 ? 0f : volume;
        audioSourceFake.Play();
        lastEventFrame = FrameAt(time) - 1;
        realDelay = Math.Max(0f, delayRealAudio + latency);
        if (realDelay <= 0) StartReal();
    }

    private void StartReal()
    {
        realStarted = true;
        audioSourceReal.time = startTime;
        audioSourceReal.Play();
        if (startFade > 0) StartFade(targetVolume, startFade, false, null);
        Action<bool> done = onRealStarted;
        onRealStarted = null;
        done?.Invoke(true);
    }

    /// <summary>Stops the song: the heard source fades out over fadeTime (with pitch, its pitch glides down to 0
    /// as well), then both stop and onDone runs. isPlaying is false at once.</summary>
    public void Stop(Action onDone, bool pitch, float fadeTime)
    {
        Sources();
        bool audible = playing && !paused && realStarted;
        playing = paused = false;
        onRealStarted = null;
        if (!audible)
        {
            CompleteFade();
            StopSources();
            onDone?.Invoke();
            return;
        }
        audioSourceFake.Stop();
        StartFade(0f, fadeTime, pitch, () => { StopSources(); onDone?.Invoke(); });
    }

    public void Pause()
    {
        if (!playing || paused) return;
        paused = true;
        audioSourceReal.Pause();
        audioSourceFake.Pause();
    }

    public void UnPause()
    {
        if (!paused) return;
        paused = false;
        audioSourceReal.UnPause();
        audioSourceFake.UnPause();
    }

    public void FadeIn(Action onDone, float volume, float time) { Sources(); targetVolume = volume; StartFade(volume, time, false, onDone); }

    public void FadeOut(Action onDone, float time) { Sources(); targetVolume = 0f; StartFade(0f, time, false, onDone); }

    /// <summary>Glides the pitch of both sources to pitch over timeAnim seconds, calling onUpdate with each value.</summary>
    public void SetPitch(float pitch, float timeAnim, TweenCallback<float> onUpdate)
    {
        Sources();
        pitchGlide = new Glide { from = this.pitch, to = pitch, duration = timeAnim, update = onUpdate };
        StepPitch(0f);
    }

    private void StopSources()
    {
        audioSourceReal.Stop();
        audioSourceFake.Stop();
        SourcePitch(pitch);
    }

    private void SourcePitch(float p) { audioSourceReal.pitch = audioSourceFake.pitch = p; }

    private void StartFade(float to, float duration, bool pitchDown, Action end)
    {
        CompleteFade();
        fade = new Glide { from = audioSourceReal.volume, to = to, duration = duration, pitchDown = pitchDown, pitchFrom = pitch, end = end };
        if (duration <= 0) CompleteFade();
    }

    private void CompleteFade()
    {
        Glide f = fade;
        if (f == null) return;
        fade = null;
        audioSourceReal.volume = f.to;
        f.end?.Invoke();
    }

    private void StepPitch(float dt)
    {
        Glide g = pitchGlide;
        if (g == null) return;
        g.elapsed += dt;
        float t = g.duration > 0 ? Mathf.Clamp01(g.elapsed / g.duration) : 1f;
        pitch = Mathf.Lerp(g.from, g.to, t);
        if (fade == null || !fade.pitchDown) SourcePitch(pitch);
        if (t >= 1f) pitchGlide = null;
        g.update?.Invoke(pitch);
    }

    private int FrameAt(float time) { return (int)(time / getFrameLength()); }

    private void Update()
    {
        if (analyzing) Analyze();
        float dt = Time.unscaledDeltaTime;
        if (playing && !paused && !realStarted && (realDelay -= dt) <= 0) StartReal();
        if (fade != null && !paused)
        {
            fade.elapsed += dt;
            float t = Mathf.Clamp01(fade.elapsed / fade.duration);
            audioSourceReal.volume = Mathf.Lerp(fade.from, fade.to, t);
            if (fade.pitchDown) SourcePitch(fade.pitchFrom * (1f - t));
            if (t >= 1f) CompleteFade();
        }
        StepPitch(dt);
        if (playing && !paused && realStarted && !audioSourceReal.isPlaying)
        {
            playing = false;
            audioSourceFake.Stop();
            foreach (RhythmEventProvider p in GetComponents<RhythmEventProvider>()) p.RaiseSongEnded();
        }
    }

    /// <summary>Raises the onsets and beats of the frames the fake source passed since the last frame.</summary>
    private void LateUpdate()
    {
        if (!playing || paused || analyzing || clip == null || low == null) return;
        int frame = audioSourceFake.isPlaying ? FrameAt(audioSourceFake.time) : totalFrames - 1;
        if (frame < lastEventFrame) { RaiseFrames(lastEventFrame + 1, totalFrames - 1); lastEventFrame = -1; }
        RaiseFrames(lastEventFrame + 1, frame);
        lastEventFrame = Math.Max(lastEventFrame, frame);
    }

    private void RaiseFrames(int from, int to)
    {
        if (from > to) return;
        RhythmEventProvider[] providers = GetComponents<RhythmEventProvider>();
        for (int i = from; i <= to; i++)
            foreach (RhythmEventProvider p in providers)
            {
                if (beats.TryGetValue(i, out Beat beat)) p.RaiseBeat(beat);
                if (low.onsets.TryGetValue(i, out Onset o)) p.RaiseOnset(OnsetType.Low, o);
                if (mid.onsets.TryGetValue(i, out o)) p.RaiseOnset(OnsetType.Mid, o);
                if (high.onsets.TryGetValue(i, out o)) p.RaiseOnset(OnsetType.High, o);
            }
    }
}
