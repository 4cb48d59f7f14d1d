/*
 * Tests the MP3 cutter tool on a generated 3 s song picked when each test is built. Setting begin
 * and end values updates the shown length, a trim writes an encoded cut into a fixed output
 * folder, and play previews the chosen range. A pick made later in another tool scene leaves the
 * cutter's file untouched.
 */
using System;
using System.IO;
using Stubs;
using UnityEngine;
using Xunit;
using static Game.Tests.MidiMakerTests;

namespace Game.Tests
{
    public class Mp3CutterTests : GameTest
    {
        /// <summary>
        /// Cuts land in this fixed folder rather than the test data folder, so Dispose deletes
        /// every file there that starts with the song's name.
        /// </summary>
        private const string Folder = "/storage/emulated/0/MeldeRia/Mp3Cutter/";
        private readonly string name;

        /// <summary>The cutter with a generated 3 s song picked and loaded.</summary>
        public Mp3CutterTests()
        {
            name = Path.GetFileName(OpenTool("mp3cutter", DataPath));
            Do("click btnOpenMp3");
            // One second of frames runs after the pick so the song can load before a test starts.
            Do("run 1");
        }

        public override void Dispose()
        {
            foreach (string cut in Directory.GetFiles(Folder, name + "*")) File.Delete(cut);
            base.Dispose();
        }

        private static string InputOf(string path) { return Engine.FindGameObject(path, false).GetComponent<UnityEngine.UI.InputField>().text; }

        [Fact]
        public void ATrimGivesAnMp3OfEndLessBeginSeconds()
        {
            Do("type endValue/ifValue 2.5");
            Do("type beginValue/ifValue 1");
            Assert.EndsWith("from 1 to 2.5 is 1.5", TextOf("LengMp3Cutted"));
            Do("click btnStartTrim");
            // The trim runs behind the loading overlay; its hiding, within 10 s, marks the end.
            Assert.True(Engine.RunUntil(() => !Engine.FindGameObject("UILoading", true).activeSelf, 10f));

            // The cut's name carries its begin, end and length: F1, T2.5 and L1.5 for a trim from
            // 1 to 2.5.
            string cut = Folder + name + "_F1T2.5L1.5.mp3";
            Assert.InRange(AudioClip.FromFile(cut).length, 1.5f, 1.6f); // the encoder pads up to a frame
            Assert.Contains("[UIToast] Notice: Trim audio finished!", Engine.Logs);
        }

        [Fact]
        public void PlayPreviewsFromBeginAndStopsAtEnd()
        {
            Do("type endValue/ifValue 1.5");
            Do("type beginValue/ifValue 1");
            Do("click btnPlay");
            Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 1f));
            Assert.InRange(MusicController.TimeReal, 1f, 1.05f);

            Assert.True(Engine.RunUntil(() => !MusicController.IsRealPlaying, 1f));
            Assert.InRange(float.Parse(TextOf("timePlayerController/txtCurrTime")), 1.5f, 1.55f);
        }

        [Fact]
        public void APickInAnotherSceneLeavesTheClosedCutterAlone()
        {
            string first = InputOf("ifMp3Url");

            OpenTool("midimaker", DataPath);
            Do("click btnOpenMp3", "run 1");

            Assert.True(File.Exists(first));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BeginPastEndDragsEndAlong()
        {
            Do("type endValue/ifValue 1");
            Do("type beginValue/ifValue 2");

            Assert.Equal("2", InputOf("endValue/ifValue"));
            Assert.EndsWith("from 2 to 2 is 0", TextOf("LengMp3Cutted"));
        }

        [Fact]
        public void ATrimOfNoLengthIsRefused()
        {
            Do("click btnStartTrim");

            Assert.Contains("[UIToast] Notice: Time to trim not correct", Engine.Logs);
            // With begin and end left as loaded the length is zero, so no cut is written.
            Assert.Empty(Directory.GetFiles(Folder, name + "*"));
        }
    }
}
