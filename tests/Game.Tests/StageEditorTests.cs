/*
 * Tests the stage editor and the play flow of user-made stages. Helpers generate a 3 s song of
 * clicks at the five Beats, and MIDI files of given times, under the test data folder. They also
 * scroll the stage list to a row and press its buttons, and fill, save, play or delete a stage
 * through the editor. A small HTTP server on a free loopback port serves song and MIDI bytes for
 * stages given by URL and counts requests, so tests can see downloads are cached. File pickers are
 * fed through the GAME_PICK_FILE environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NAudio.Midi;
using NAudio.Wave;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MidiMakerTests;

namespace Game.Tests
{
    public class StageEditorTests : GameTest
    {
        /// <summary>
        /// The click times in seconds of every generated song, and the notes of MIDI files made to
        /// match it.
        /// </summary>
        private static readonly float[] Beats = { 0.5f, 1f, 1.5f, 2f, 2.5f };

        /// <summary>A 3 s song of short clicks at the beats: a WAV, or an MP3 (encoded by lame).</summary>
        private string Song(string name)
        {
            const int rate = 44100;
            var samples = new float[3 * rate];
            foreach (float beat in Beats)
                for (int i = 0; i < rate / 50; i++) samples[(int)(beat * rate) + i] = 0.8f * (float)Math.Sin(i * 0.3) * (1 - i * 50f / rate);
            string path = Path.Combine(DataPath, "in", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (path.EndsWith(".wav"))
                using (var w = new WaveFileWriter(path, new WaveFormat(rate, 16, 1))) w.WriteSamples(samples, 0, samples.Length);
            else
            {
                AudioClip clip = AudioClip.Create(name, samples.Length, 1, rate, false);
                clip.SetData(samples, 0);
                // The MP3 is encoded through EncodeMP3 from an AudioClip holding the same samples.
                EncodeMP3.convert(clip, path, 128);
            }
            return path;
        }

        /// <summary>A MIDI file with notes at the given times.</summary>
        private string Midi(string name, params float[] times)
        {
            string path = Path.Combine(DataPath, "in", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The times become one track of notes.
            MidiUtils.NoteDataToFileMidi(null, path, MidiUtils.convertToNoteDatas(new[] { times.ToList() }));
            return path;
        }

        private static List<double> Notes(string path)
        {
            return new MidiFile(path, false).Events.SelectMany(t => t).OfType<NoteOnEvent>()
                .Select(n => n.AbsoluteTime / (MidiUtils.TicksPerQuarter * 2.0)).OrderBy(t => t).ToList();
        }

        /// <summary>Scrolls the stage list down until the row of the stage is the centred one, and clicks one of its buttons.</summary>
        private static void ClickRow(Func<Stage, bool> pick, string button)
        {
            StageView row = StageListView.listView.Single(v => pick(v.stage));
            // At most 12 scroll-down clicks, each waiting up to 3 s for the list to settle; the
            // click below fails the test if the row's button still cannot be clicked.
            for (int i = 0; i < 12 && StageListView.listView.IndexOf(row) != StageListView.currentIndex; i++)
            {
                Do("click ScrollDownButton");
                Engine.RunUntil(() => !StageListView.isChanging, 3f);
            }
            Assert.True(Pointer.Click(row.transform.Find("View/" + button).gameObject));
        }

        private static string Field(string name) { return Engine.FindGameObject("StageEdit/" + name, true).GetComponent<InputField>().text; }

        /// <summary>Opens the coming-soon row as a new stage and saves it with these fields.</summary>
        private static void NewStage(string title, string id, string audio, string midi)
        {
            // The row of index 9999 is the coming-soon one; editing it makes a new stage.
            ClickRow(s => s.index == 9999, "buttonEdit");
            Do("type title " + title);
            Do("type id " + id);
            Do("type mp3Url " + audio);
            Do("type midUrl " + midi);
            Do("click saveButton");
            // One second lets the save finish and the editor close.
            Engine.Run(1f);
        }

        /// <summary>Taps the stage's play, waits until it is loaded with the stage's song and notes, and
        /// auto-plays it to the game-over screen.</summary>
        private static void Play(string id, int notes)
        {
            ClickRow(s => s.id == id, "buttonPlay");
            // The play button appears once song and notes are loaded; on a timeout the message
            // carries the toast's text.
            Assert.True(Engine.RunUntil(() => Engine.FindGameObject("playButton", false), 10f), "not loaded: " + UIToastText());
            Assert.Equal(id, GameManager.clip.name);
            // The generated songs last 3 s; the range allows for MP3 padding.
            Assert.InRange(GameManager.clip.length, 2.9f, 3.2f);
            Assert.Equal(notes, GameManager.notes.Count);
            Do("toggle Auto", "click playButton");
            // Auto plays the notes itself; the back button on screen marks game over.
            Assert.True(Engine.RunUntil(() => Player.Commands.Screen().Contains("buttonBack [button]"), 20f), "no game over");
        }

        /// <summary>Deletes the stage from its row's editor, confirmed.</summary>
        private static void Delete(string id)
        {
            ClickRow(s => s.id == id, "buttonEdit");
            Do("click deleteButton");
            // Half a second lets the confirm dialog open.
            Engine.Run(0.5f);
            Do("click confirmButton");
            Engine.Run(1f);
        }

        private static string UIToastText() { return Engine.FindGameObject("Toast/message", true).GetComponent<Text>().text; }

        /// <summary>The name the stage list's row of the stage shows, or null when it has none.</summary>
        private static string RowName(Func<Stage, bool> pick)
        {
            StageView row = UnityEngine.Object.FindObjectsOfType<StageView>().SingleOrDefault(v => pick(v.stage));
            // SingleOrDefault gives null when no row matches, so RowName can check a deleted
            // stage.
            return row?.transform.Find("View/stageName").GetComponent<Text>().text;
        }

        [Fact]
        public void AStageMadeFromPickedFilesIsListedSavedAndPlaysFromItsRow()
        {
            StartGame();
            string mp3 = Song("Night Song.mp3");
            string mid = Midi("night.mid", Beats);
            ClickRow(s => s.index == 9999, "buttonEdit");
            // The new stage is offered the index stages.Count - 1.
            Assert.Equal((GameManager.stages.Count - 1).ToString(), Field("index"));
            // The picker returns the file this variable names.
            Environment.SetEnvironmentVariable("GAME_PICK_FILE", mp3);
            Do("click browseMp3UrlButton");
            Engine.Run(0.5f);
            Environment.SetEnvironmentVariable("GAME_PICK_FILE", mid);
            Do("click browseMidUrlButton");
            Engine.Run(0.5f);
            // The title comes from the picked song's name, and the id from it in lower case with
            // an underscore.
            Assert.Equal("Night Song", Field("title"));
            Assert.Equal("night_song", Field("id"));
            Do("type subTitle Made here");
            Do("click saveButton");
            Engine.Run(1f);

            Assert.False(Engine.FindGameObject("StageEdit", false));
            Assert.Equal("Night Song is added...!", UIToastText());
            Assert.Equal("NIGHT SONG", RowName(s => s.id == "night_song"));
            Stage saved = GameManager.stages.Single(s => s.id == "night_song");
            // The stage's audio path is under picked in the data folder, not the in folder the
            // song was made in.
            Assert.Equal(Path.Combine(DataPath, "picked", "Night Song.mp3"), saved.urlAudio);
            Assert.Equal("Made here", saved.nameSub);
            Play("night_song", Beats.Length);
        }

        [Fact]
        public void SavingAStageAgainKeepsItsEdits()
        {
            StartGame();
            NewStage("First", "song", Song("a.wav"), Midi("a.mid", 1f));
            string mid = Midi("b.mid", 1f, 2f);
            ClickRow(s => s.id == "song", "buttonEdit");
            Do("type title Second");
            // Only the title and MIDI path change; the id stays, so the save updates the same
            // stage.
            Do("type midUrl " + mid);
            Do("click saveButton");
            Engine.Run(1f);

            Assert.Equal("SECOND", RowName(s => s.id == "song"));
            Assert.Equal("Second is updated...!", UIToastText());
            Assert.Equal(mid, GameManager.stages.Single(s => s.id == "song").urlMidi);
        }

        [Fact]
        public void CreateMidiWritesNotesAtTheClicksOfTheSong()
        {
            StartGame();
            string mp3 = Song("clicks.mp3");
            ClickRow(s => s.index == 9999, "buttonEdit");
            Do("type title Clicks");
            Do("type id clicks");
            Do("type mp3Url " + mp3);
            Do("click createMidiButton");
            string midi = Path.Combine(DataPath, "clicks.mid");
            // Creation ends when the editor's MIDI field fills, within 10 s; half a second more
            // lets the info text update.
            Assert.True(Engine.RunUntil(() => Field("midUrl") != "", 10f));
            Engine.Run(0.5f);

            // The field uses forward slashes, so they are turned into the platform separator
            // before comparing.
            Assert.Equal(midi, Field("midUrl").Replace('/', Path.DirectorySeparatorChar));
            Assert.Equal("clicks.mid is created!", Engine.FindGameObject("StageEdit/info", true).GetComponent<Text>().text);
            List<double> notes = Notes(midi);
            Assert.NotEmpty(notes);
            Assert.All(notes, n => Assert.Contains(Beats, b => Math.Abs(b - n) < 0.06));
            Assert.All(Beats, b => Assert.Contains(notes, n => Math.Abs(b - n) < 0.06));

            // A song that sounds to its end (a 10 s demo track) gets no note at the clip's end.
            Do("type id demo", "type mp3Url " + Path.Combine(AppContext.BaseDirectory, "Resources", "tracks", "s01.wav"), "click createMidiButton");
            // The demo.mid name follows the typed id.
            Assert.True(Engine.RunUntil(() => Field("midUrl").EndsWith("demo.mid"), 10f));
            Assert.All(Notes(Path.Combine(DataPath, "demo.mid")), n => Assert.True(n < 9.9, "note at " + n));
        }

        [Fact]
        public void DeleteRemovesTheStageAndItsFiles()
        {
            StartGame();
            string wav = Song("a.wav"), mid = Midi("a.mid", 1f);
            NewStage("Gone", "gone", wav, mid);
            Delete("gone");

            Assert.Null(RowName(s => s.id == "gone"));
            Assert.Equal("COMINGSOON", RowName(s => s.index == 9999));
            Assert.False(Engine.FindGameObject("StageEdit", false));
            Assert.False(File.Exists(wav) || File.Exists(mid));
            // Restart reloads saved stages, showing the delete was stored.
            Restart();
            Assert.DoesNotContain(GameManager.stages, s => s.id == "gone");
        }

        [Fact]
        public void AStageFromUrlsDownloadsOnceThenPlaysFromTheCacheAndIsDeletedWithItsDownloads()
        {
            var served = new Dictionary<string, byte[]>
            {
                ["/web.mp3"] = File.ReadAllBytes(Song("web.mp3")),
                ["/web.mid"] = File.ReadAllBytes(Midi("web.mid", Beats)),
            };
            using (var server = new Server(served))
            {
                StartGame();
                NewStage("Web", "web", server.Url + "web.mp3", server.Url + "web.mid");
                var messages = new List<string>();
                ClickRow(s => s.id == "web", "buttonPlay");
                Assert.True(Engine.RunUntil(() =>
                {
                    messages.Add(Engine.FindGameObject("Loading/messageText", true).GetComponent<Text>().text);
                    return Engine.FindGameObject("playButton", false);
                }, 10f));
                Assert.Equal(Beats.Length, GameManager.notes.Count);
                // messages collects the loading text each frame, so the first-download message is
                // caught even if it shows only briefly.
                Assert.Contains(LocalizedManager.Key("base_DownloadFirstTime"), messages);
                // The downloaded song is stored in the data folder under the file's name.
                Assert.Equal(served["/web.mp3"], File.ReadAllBytes(Path.Combine(DataPath, "web.mp3")));
                // Two requests: one for the song, one for the MIDI.
                Assert.Equal(2, server.Requests);

                Restart();
                Play("web", Beats.Length);
                // The count stays 2 after the restart: the second play reads the cached files.
                Assert.Equal(2, server.Requests);
                Do("click buttonBack");
                // Back to the list, with two seconds for it to show before the delete.
                Engine.Run(2f);
                Delete("web");
                Assert.False(File.Exists(Path.Combine(DataPath, "web.mp3")) || File.Exists(Path.Combine(DataPath, "web.mid")));
            }
        }

        [Fact]
        public void AStageWithALocalSongAndAMidiUrlPlaysTheDownloadedMidi()
        {
            var served = new Dictionary<string, byte[]> { ["/mixed.mid"] = File.ReadAllBytes(Midi("mixed.mid", Beats)) };
            using (var server = new Server(served))
            {
                StartGame();
                NewStage("Mixed", "mixed", Song("mixed.wav"), server.Url + "mixed.mid");
                Play("mixed", Beats.Length);
                // The MIDI is downloaded into the data folder byte for byte.
                Assert.Equal(served["/mixed.mid"], File.ReadAllBytes(Path.Combine(DataPath, "mixed.mid")));
            }
        }

        [Fact]
        public void AMissingSongReportsItsErrorAndReturnsToTheList()
        {
            StartGame();
            NewStage("Lost", "lost", Path.Combine(DataPath, "nowhere.mp3"), Midi("lost.mid", 1f));
            ClickRow(s => s.id == "lost", "buttonPlay");
            // The toast ends with the failure's status name, #FileNotFound.
            Assert.True(Engine.RunUntil(() => UIToastText() == LocalizedManager.Key("base_SomethingWrongs") + " #FileNotFound", 5f));
            Assert.Equal(GameStatus.IDLE, GameManager.GameStatus);
            Assert.True(Engine.FindGameObject("StageList", false));
        }

        [Fact]
        public void AStageWithoutItsMidiIsNotSaved()
        {
            StartGame();
            ClickRow(s => s.index == 9999, "buttonEdit");
            Do("type title Half");
            Do("type id half");
            Do("type mp3Url " + Song("half.wav"));
            Do("click saveButton");
            Engine.Run(1f);

            Assert.Equal("Please fill midi source...", Engine.FindGameObject("StageEdit/info", false).GetComponent<Text>().text);
            Assert.DoesNotContain(GameManager.stages, s => s.id == "half");
        }

        [Fact]
        public void APickInAnotherSceneLeavesTheClosedEditorAlone()
        {
            StartGame();
            ClickRow(s => s.index == 9999, "buttonEdit");
            // Cleared first, so any value after the other scene's pick could only come from that
            // pick.
            UIStageEdit.audioFile = null;

            OpenTool("midimaker", DataPath);
            // The pick in the midi maker must not reach the closed editor's static audio file.
            Do("click btnOpenMp3", "run 1");

            Assert.Null(UIStageEdit.audioFile);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void NoPickedFileIsReportedInTheEditor()
        {
            StartGame();
            ClickRow(s => s.index == 9999, "buttonEdit");
            Do("click browseMp3UrlButton");
            Engine.Run(0.5f);

            Assert.Equal("No file picked", Engine.FindGameObject("StageEdit/info", false).GetComponent<Text>().text);
            Assert.Equal("", Field("mp3Url"));
        }

        /// <summary>Serves the files on 127.0.0.1 (a free port), counting the requests.</summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private int requests;
            /// <summary>
            /// Url ends in a slash so stages append file names straight to it.
            /// </summary>
            public readonly string Url;
            public int Requests { get { return requests; } }

            public Server(Dictionary<string, byte[]> files)
            {
                // Binding port 0 lets the system choose a free port; the probe is stopped so
                // HttpListener can take it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Requests are served on a background thread so the test's frame loop keeps
                // running; each unknown path gets a 404.
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext c;
                        // Closing the listener makes GetContext throw, which ends the thread.
                        try { c = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                        // The count is raised atomically because the test thread reads it.
                        Interlocked.Increment(ref requests);
                        if (files.TryGetValue(c.Request.Url.AbsolutePath, out byte[] body)) c.Response.OutputStream.Write(body, 0, body.Length);
                        else c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Closing stops listening and ends the serving thread's loop.
            /// </summary>
            public void Dispose() { listener.Close(); }
        }
    }
}
