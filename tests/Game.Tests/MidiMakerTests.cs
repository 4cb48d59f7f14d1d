/*
 * Tests the MIDI maker tool scene. A generated WAV is picked as the song, taps on the screen
 * during play are recorded as notes, and the saved MIDI is read back with NAudio and compared by
 * time. The constructor opens the tool afresh for each test, since xUnit makes a new instance per
 * test. picked holds the path the pick gives, to which saves add .mid.bytes. Record must come
 * before any taps, and SavedNotes reads only the first track.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NAudio.Midi;
using Player;
using Stubs;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MidiMakerTests : GameTest
    {
        /// <summary>
        /// One frame at 60 frames a second, the step the tap timings are counted in.
        /// </summary>
        private const float Frame = 1f / 60f;
        private readonly string picked;

        public MidiMakerTests() { picked = OpenTool("midimaker", DataPath); }

        /// <summary>Opens the tool's scene with a generated 3 s song for the picker; the path the pick
        /// gives, less ".wav".</summary>
        internal static string OpenTool(string tool, string dataPath)
        {
            string song = Wav(Path.Combine(dataPath, "in"), "song" + Guid.NewGuid().ToString("N").Substring(0, 6), 3f);
            Environment.SetEnvironmentVariable("GAME_PICK_FILE", song);
            Engine.LoadSceneNow(Scenes.ToolScene(tool));
            return Path.Combine(dataPath, "picked", Path.GetFileNameWithoutExtension(song));
        }

        internal static string TextOf(string path) { return Engine.FindGameObject(path, false).GetComponent<Text>().text; }

        /// <summary>
        /// The clock is the on-screen current time, or 0 when its text does not parse.
        /// </summary>
        private static float Clock() { return float.TryParse(TextOf("timePlayerController/txtCurrTime"), out float t) ? t : 0f; }

        /// <summary>Picks the song, stops the play that loading starts, and starts recording.</summary>
        private static void Record()
        {
            Do("click btnOpenMp3");
            // The clock must move within 1 s for recording to count as started.
            Do("run 1");
            Do("click btnStop");
            Do("click btnPlay");
            Assert.True(Engine.RunUntil(() => Clock() > 0, 1f));
        }

        /// <summary>Taps the screen (not a button) when the clock shows at; the note's expected time.</summary>
        private static float TapAt(float at)
        {
            Assert.True(Engine.RunUntil(() => Clock() >= at, 3f));
            float expected = Clock() + Frame; // recorded on the next frame
            Do("tap MidiMaker");
            return expected;
        }

        private static List<double> SavedNotes(string path)
        {
            // NoteOn times are turned from ticks to seconds at two quarter notes a second, which
            // is 120 beats a minute, so a note at 2 × TicksPerQuarter ticks reads as 1 s.
            return new MidiFile(path, false).Events[0].OfType<NoteOnEvent>()
                .Select(n => n.AbsoluteTime / (MidiUtils.TicksPerQuarter * 2.0)).ToList();
        }

        [Fact]
        public void TapsAlongTheSongAreSavedAsNotesAtTheirTimes()
        {
            Record();
            float[] taps = { TapAt(0.5f), TapAt(1.2f), TapAt(2.0f) };
            Assert.True(Engine.RunUntil(() => Clock() == 0, 2f)); // stops by itself at the song's end
            Do("click btnSaveMidi");

            Assert.Equal(picked + ".mid.bytes", Engine.FindGameObject("ifMidiUrl", false).GetComponent<InputField>().text);
            List<double> notes = SavedNotes(picked + ".mid.bytes");
            Assert.Equal(taps.Length, notes.Count);
            // Each note must lie within 10 ms of its tap's expected time.
            for (int i = 0; i < taps.Length; i++) Assert.InRange(notes[i], taps[i] - 0.01, taps[i] + 0.01);
        }

        [Fact]
        public void PauseHoldsTheClockAndResumeGoesOn()
        {
            Record();
            Do("run 0.5");
            Do("click btnPause");
            float held = Clock();
            Do("run 0.5");
            Assert.Equal(held, Clock());
            Assert.Equal("Resume", TextOf("btnPause/Text"));

            Do("click btnPause");
            Do("run 0.5");
            Assert.True(Clock() > held + 0.4f);
            Assert.Equal("Pause", TextOf("btnPause/Text"));
        }

        [Fact]
        public void PauseAfterAStopStartsNoClock()
        {
            Record();
            Do("click btnPause");
            Do("click btnStop");
            // Stop clears the paused state: the button is back to Pause, and a later click starts
            // no clock.
            Assert.Equal("Pause", TextOf("btnPause/Text"));

            Do("click btnPause");
            Do("run 0.5");
            Assert.Equal(0f, Clock());
        }

        [Fact]
        public void TapsCloserThanATenthOfASecondBecomeOneNoteAtTheirMidpoint()
        {
            Record();
            float first = TapAt(0.5f), second = first + 2 * Frame; // a tap takes two frames
            // The second tap comes two frames, about 0.033 s, after the first, which is under the
            // 0.1 s limit, so the save holds one note at the midpoint, one frame after the first.
            Do("tap MidiMaker");
            Do("click btnStop");
            Do("click btnSaveMidi");

            double note = Assert.Single(SavedNotes(picked + ".mid.bytes"));
            Assert.InRange(note, (first + second) / 2 - 0.01, (first + second) / 2 + 0.01);
        }

        [Fact]
        public void AMidiLoadedIntoNoTapsIsKeptAsRead()
        {
            string chart = Path.Combine(DataPath, "chart.mid");
            // Writes a chart with notes at 0.5, 0.55 and 1 s. Since 0.5 and 0.55 are 0.05 s apart
            // and would merge as taps, an equal read-back shows a loaded chart is saved unmerged.
            MidiUtils.NoteDataToFileMidi(null, chart, MidiUtils.convertToNoteDatas(new[] { new List<float> { 0.5f, 0.55f, 1f } }));
            Do("click btnOpenMp3");
            Do("run 1");
            Do("type ifMidiUrl " + chart);
            Do("click btnLoadMidi");
            Do("run 0.5");
            Do("type ifMidiUrl " + picked + ".mid.bytes");
            Do("click btnSaveMidi");

            Assert.Equal(SavedNotes(chart), SavedNotes(picked + ".mid.bytes"));
        }

        [Fact]
        public void SavingWithoutTapsWritesNoFile()
        {
            Record();
            Do("click btnStop");
            Do("click btnSaveMidi");

            // No file is written, and the empty tap list is logged.
            Assert.False(File.Exists(picked + ".mid.bytes"));
            Assert.Contains(Engine.Logs, l => l.Contains("timeNotesRunning.Count == 0"));
        }

        /// <summary>A 16-bit mono 44.1 kHz WAV of a 440 Hz tone.</summary>
        internal static string Wav(string folder, string name, float seconds)
        {
            const int rate = 44100;
            int n = (int)(seconds * rate);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size is the 36 header bytes after this field plus the data: for 3 s, n
                // = 132300 samples of 2 bytes, giving 264600 bytes, so 264636.
                w.Write(36 + n * 2);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // A fmt chunk of 16 bytes, format 1 for PCM, and one channel.
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(rate);
                // The byte rate is 88200 for mono 16-bit, with a block align of 2 and 16 bits a
                // sample.
                w.Write(rate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(n * 2);
                // A 440 Hz sine at amplitude 8000, out of the 32767 that 16 bits allow.
                for (int i = 0; i < n; i++) w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
            return path;
        }
    }
}
