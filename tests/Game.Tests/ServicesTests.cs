using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using NAudio.Wave;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Audio, MIDI, downloads and the SDK helpers, as the started game holds them.</summary>
    public class ServicesTests : GameTest
    {
        private readonly string resourcesFolder = AppSettings.ResourcesFolder;

        public override void Dispose()
        {
            AppSettings.ResourcesFolder = resourcesFolder;
            base.Dispose();
        }

        /// <summary>Runs a loading coroutine on the frame loop until it calls back.</summary>
        private static (float status, T value) Await<T>(Func<Action<float, T>, IEnumerator> routine)
        {
            (float, T)? result = null;
            UnityEngine.Object.FindObjectOfType<WWWHelper>().StartCoroutine(routine((s, v) => result = (s, v)));
            Assert.True(Engine.RunUntil(() => result != null, 10f));
            return result.Value;
        }

        /// <summary>Mono 44.1 kHz samples, silent but for a short noise click at each time.</summary>
        private static float[] Clicks(float seconds, params float[] at)
        {
            var random = new System.Random(1);
            var samples = new float[(int)(seconds * 44100)];
            foreach (float t in at)
                for (int i = 0; i < 441; i++) samples[(int)(t * 44100) + i] = (float)(random.NextDouble() * 2 - 1) * (1 - i / 441f);
            return samples;
        }

        private static AudioClip Clip(float seconds, params float[] at)
        {
            AudioClip clip = AudioClip.Create("clicks", (int)(seconds * 44100), 1, 44100, false);
            clip.SetData(Clicks(seconds, at), 0);
            return clip;
        }

        private static string WriteWav(string path, float[] samples)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new WaveFileWriter(path, new WaveFormat(44100, 16, 1))) writer.WriteSamples(samples, 0, samples.Length);
            return path;
        }

        [Fact]
        public void MidiResourceBecomesAllItsNotesOrThoseOfADifficulty()
        {
            StartGame();
            AppSettings.ResourcesFolder = Path.Combine(DataPath, "Resources");
            float[] times = { 0.5f, 0.6f, 1f, 1f, 1.5f, 2.5f };
            bool written = false;
            MidiUtils.NoteDataToFileMidi(ok => written = ok, Path.Combine(AppSettings.ResourcesFolder, "tracks", "t1.mid.bytes"),
                times.Select((t, i) => new NoteData { atTime = t, noteKey = i % 3 }).ToList());
            Assert.True(written);

            var all = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "t1.mid", -1));
            Assert.Equal(1f, all.status);
            Assert.Equal(times, all.value.Select(n => (float)Math.Round(n.atTime, 3)));
            Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, all.value.Select(n => n.noteKey));

            // Advanced keeps notes 0.25 s apart; the two at 1 s sound together and become one Multi note.
            var advanced = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "t1.mid", (int)MidiHelper.MidiType.Advanced));
            Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2.5f }, advanced.value.Select(n => (float)Math.Round(n.atTime, 3)));
            Assert.Equal(new[] { 0, 1, 0, 0 }, advanced.value.Select(n => n.noteType));
            Assert.Equal(2, advanced.value[1].numOfNotesAppear);

            var missing = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "none.mid", -1));
            Assert.Equal(-1f, missing.status);
            Assert.Null(missing.value);
        }

        [Fact]
        public void AudioClipLoadsFromResourcesAndFromAFile()
        {
            StartGame();
            var fromResources = Await<AudioClip>(done => WWWHelper.DoLoadResource<AudioClip>((s, c) => done(s, c), "tracks/s02"));
            Assert.Equal(1f, fromResources.status);
            Assert.Equal("s02", fromResources.value.name);

            string file = WriteWav(Path.Combine(DataPath, "music", "song.wav"), Clicks(1f, 0.5f));
            var fromFile = Await<AudioClip>(done => WWWHelper.DoLoadFile<AudioClip>((s, c) => done(s, c), file));
            Assert.Equal(1f, fromFile.status);
            Assert.Equal(1f, fromFile.value.length, 3);

            var missing = Await<AudioClip>(done => WWWHelper.DoLoadFile<AudioClip>((s, c) => done(s, c), file + ".none"));
            Assert.Equal((float)WWWHelper.Status.FileNotFound, missing.status);
        }

        [Fact]
        public void AudioFromAnHttpUrlIsDownloadedOnceAndThenLoadedFromTheCache()
        {
            StartGame();
            byte[] wav = File.ReadAllBytes(WriteWav(Path.Combine(DataPath, "server", "song.wav"), Clicks(1f, 0.5f)));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/song.wav";

            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                server.GetContextAsync().ContinueWith(t =>
                {
                    t.Result.Response.OutputStream.Write(wav, 0, wav.Length);
                    t.Result.Response.Close();
                });
                var downloaded = Await<AudioClip>(done => WWWHelper.DoGetContent<AudioClip>((s, c) => done(s, c), url, "song.wav"));
                Assert.Equal(1f, downloaded.status);
                Assert.Equal(44100, downloaded.value.samples);
            }
            Assert.Equal(wav, File.ReadAllBytes(Path.Combine(DataPath, "song.wav")));

            var cached = Await<AudioClip>(done => WWWHelper.DoGetContent<AudioClip>((s, c) => done(s, c), url, "song.wav"));
            Assert.Equal(1f, cached.status);
        }

        [Fact]
        public void MusicControllerPlaysTheStagesSongAndItsTimeFollowsTheFrames()
        {
            StartGame();
            GameManager.LoadAudioClip(null);
            Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 2f));
            Assert.Equal(GameManager.curStage.id, GameManager.clip.name);

            float start = MusicController.TimeReal;
            Engine.Run(1f);
            Assert.InRange(MusicController.TimeReal - start, 0.95f, 1.05f);

            MusicController.Pause();
            float paused = MusicController.TimeReal;
            Engine.Run(0.5f);
            Assert.False(MusicController.IsRealPlaying);
            Assert.Equal(paused, MusicController.TimeReal);
        }

        [Fact]
        public void GetTimeNotesFindsTheClicksOfAClip()
        {
            StartGame();
            float[] at = { 0.5f, 1f, 1.5f, 2f, 2.5f };
            List<float>[] bands = null;
            MidiHelper.GetTimeNotes(found => bands = found, Clip(3f, at));
            Assert.True(Engine.RunUntil(() => bands != null, 5f));

            Assert.Equal(at, bands[2].Select(t => at.First(c => Math.Abs(c - t) < 0.05f)));
            List<float>[] demo = null; // a song sounding to its end (10 s): no note at the clip's end
            MidiHelper.GetTimeNotes(found => demo = found, Resources.Load<AudioClip>("tracks/s01"));
            Assert.True(Engine.RunUntil(() => demo != null, 5f) && demo.All(b => b.All(t => t < 9.9f)));
        }

    }
}
