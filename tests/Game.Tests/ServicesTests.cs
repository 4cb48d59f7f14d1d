/*
 * Loads MIDI, byte and audio resources through the game's loading coroutines after StartGame.
 * Await runs each coroutine on the frame loop and captures the status and value its callback
 * reports: 1 for success, and -1 or a WWWHelper status for failures. Some tests write their input
 * under the test data folder, and the resources folder one test redirects is restored in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Audio and MIDI loading, as the started game holds them.</summary>
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Captured when each test instance is built, before any test redirects the static folder.
        /// </summary>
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
            // The coroutine runs on the scene's WWWHelper, so the game must be started first.
            UnityEngine.Object.FindObjectOfType<WWWHelper>().StartCoroutine(routine((s, v) => result = (s, v)));
            Assert.True(Engine.RunUntil(() => result != null, 10f));
            return result.Value;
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

            // A difficulty of -1 loads every note as written.
            var all = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "t1.mid", -1));
            Assert.Equal(1f, all.status);
            Assert.Equal(times, all.value.Select(n => (float)Math.Round(n.atTime, 3)));
            Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, all.value.Select(n => n.noteKey));

            // Advanced keeps notes 0.25 s apart; the two at 1 s sound together and become one Multi note.
            var advanced = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "t1.mid", (int)MidiHelper.MidiType.Advanced));
            // The note at 0.6 is only 0.1 s after 0.5, under the 0.25 s spacing, so it is dropped.
            Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2.5f }, advanced.value.Select(n => (float)Math.Round(n.atTime, 3)));
            // noteType 1 marks the merged note at 1 s; the others are 0.
            Assert.Equal(new[] { 0, 1, 0, 0 }, advanced.value.Select(n => n.noteType));
            Assert.Equal(2, advanced.value[1].numOfNotesAppear);

            var missing = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiResource(done, "none.mid", -1));
            Assert.Equal(-1f, missing.status);
            Assert.Null(missing.value);
        }

        [Fact]
        public void AnEmptyMidiFileIsReportedAsAFailure()
        {
            StartGame();
            string file = Path.Combine(DataPath, "empty.mid");
            Directory.CreateDirectory(DataPath);
            // A zero-byte file is written; the loader must fail without deleting it.
            File.WriteAllBytes(file, new byte[0]);

            var empty = Await<List<NoteData>>(done => MidiHelper.DoLoadMidiOffline(done, file));
            Assert.Equal(-1f, empty.status);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void ATextResourceLoadsAsItsBytes()
        {
            StartGame();
            // The expected bytes come straight from Resources.Load, so both loaders must match the
            // TextAsset's raw bytes.
            byte[] expected = Resources.Load<TextAsset>("tracks/s02.mid").bytes;
            var loaded = Await<byte[]>(done => WWWHelper.DoLoadResource<byte[]>((s, b) => done(s, b), "tracks/s02.mid"));
            var loadedSync = Await<byte[]>(done => WWWHelper.DoLoadResourceSync<byte[]>((s, b) => done(s, b), "tracks/s02.mid"));

            Assert.Equal(1f, loaded.status);
            Assert.Equal(expected, loaded.value);
            Assert.Equal(1f, loadedSync.status);
            Assert.Equal(expected, loadedSync.value);
        }

        [Fact]
        public void AudioClipLoadsFromResourcesAndFromAFile()
        {
            StartGame();
            var fromResources = Await<AudioClip>(done => WWWHelper.DoLoadResource<AudioClip>((s, c) => done(s, c), "tracks/s02"));
            Assert.Equal(1f, fromResources.status);
            Assert.Equal("s02", fromResources.value.name);

            string file = Path.Combine(DataPath, "song.wav");
            Directory.CreateDirectory(DataPath);
            // 44100 silent samples at 44100 Hz make a 1 s mono 16-bit WAV.
            using (var writer = new WaveFileWriter(file, new WaveFormat(44100, 16, 1))) writer.WriteSamples(new float[44100], 0, 44100);
            var fromFile = Await<AudioClip>(done => WWWHelper.DoLoadFile<AudioClip>((s, c) => done(s, c), file));
            Assert.Equal(1f, fromFile.status);
            Assert.Equal(1f, fromFile.value.length, 3);

            var missing = Await<AudioClip>(done => WWWHelper.DoLoadFile<AudioClip>((s, c) => done(s, c), file + ".none"));
            // A missing file reports the FileNotFound status, cast to float for the callback.
            Assert.Equal((float)WWWHelper.Status.FileNotFound, missing.status);
        }
    }
}
