// Stand-in for UnityEngine.AudioSource (Unity engine): plays its clip on the frame loop (the play
// position moves by unscaled time * pitch, as audio ignores timeScale); GetSpectrumData is a real FFT.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> all = new List<AudioSource>();

        private bool playing, paused;
        private double position;      // in sample frames of the clip
        private float delay;          // seconds left before a delayed play starts
        private readonly List<(AudioClip clip, double position)> oneShots = new List<(AudioClip, double)>();

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>Playing (or waiting to start after a delay), not paused; one-shots count too.</summary>
        public bool isPlaying { get { return !paused && (playing || oneShots.Count > 0); } }

        public float time
        {
            get { return clip != null ? (float)(position / clip.frequency) : 0f; }
            set { if (clip != null) position = Math.Clamp(value, 0f, clip.length) * (double)clip.frequency; }
        }

        public int timeSamples
        {
            get { return (int)position; }
            set { if (clip != null) position = Math.Clamp(value, 0, clip.samples); }
        }

        static AudioSource()
        {
            Stubs.Engine.Updating += Tick;
            Stubs.Engine.Resetting += () => all.Clear();
        }

        public AudioSource() { all.Add(this); }

        private void OnEnable() { if (playOnAwake && clip != null) Play(); }
        private void OnDisable() { Stop(); }

        public void Play() { Begin(0f); }

        private void Begin(float delaySeconds)
        {
            if (clip == null) return;
            if (playing && !paused && delay <= 0) position = 0;
            if (!loop && position >= clip.samples) position = 0;
            playing = true;
            paused = false;
            delay = delaySeconds;
        }

        public void PlayDelayed(float delay) { Begin(Math.Max(0f, delay)); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// volumeScale is ignored here, unlike Unity, where it scales the one-shot's loudness; the
        /// one-shot is only tracked by its play position.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            oneShots.Add((clip, 0));
        }

        public void Pause() { if (playing || oneShots.Count > 0) paused = true; }
        public void UnPause() { paused = false; }

        public void Stop()
        {
            playing = paused = false;
            position = 0;
            delay = 0;
            oneShots.Clear();
        }

        /// <summary>The spectrum of the 2 * samples.Length sample frames before the play position (the given
        /// channel, or the mix of all when channel is out of range), windowed; zeros when nothing plays.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length;
            if (n < 64 || n > 8192 || (n & (n - 1)) != 0) throw new ArgumentException("Length of samples buffer must be a power of two between 64 and 8192.");
            Array.Clear(samples, 0, n);
            if (clip == null || !playing || paused || delay > 0 || mute || clip.data.Length == 0) return;
            int ch = clip.channels, end = (int)position;
            var block = new float[2 * n];
            for (int i = 0; i < block.Length; i++)
            {
                int f = end - block.Length + i;
                if (f < 0) { if (!loop) continue; f += clip.samples; if (f < 0) continue; }
                if (f >= clip.samples) continue;
                if (channel >= 0 && channel < ch) block[i] = clip.data[f * ch + channel];
                else { float sum = 0; for (int c = 0; c < ch; c++) sum += clip.data[f * ch + c]; block[i] = sum / ch; }
            }
            Stubs.Spectrum.Magnitudes(block, window, samples);
            for (int k = 0; k < n; k++) samples[k] *= volume;
        }

        /// <summary>
        /// No sound reaches an output device in this stub, unlike Unity; Tick only advances play
        /// positions each frame.
        /// </summary>
        private static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            all.RemoveAll(s => s.destroyed);
            foreach (AudioSource s in all.ToArray())
            {
                if (s.paused || !s.isActiveAndEnabled) continue;
                for (int i = s.oneShots.Count - 1; i >= 0; i--)
                {
                    var o = s.oneShots[i];
                    double p = o.position + dt * s.pitch * o.clip.frequency;
                    if (p >= o.clip.samples) s.oneShots.RemoveAt(i); else s.oneShots[i] = (o.clip, p);
                }
                if (!s.playing) continue;
                if (s.clip == null) { s.Stop(); continue; }
                if (s.delay > 0) { s.delay -= dt; continue; }
                s.position += dt * s.pitch * (double)s.clip.frequency;
                if (s.position < s.clip.samples) continue;
                if (s.loop && s.clip.samples > 0) s.position %= s.clip.samples;
                else { s.playing = false; s.position = 0; }
            }
        }
    }
}
