/*
 * Opens the MIDI editor, the MIDI info popup and the MIDI level popup from the main scene, and
 * compares what they show or save with the notes MidiHelper reads for the same stage. NotesOf is
 * the reference reader, while MarkerTimes and the screen text give what the editor shows.
 * OpenEditor must run after StartGame, since it clicks the menu's editor button. Edits are driven
 * by tap, type and click commands, with a short run after each so the UI can update before the
 * next step.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidiEditor;
using Player;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The MIDI tools hub of the main scene: the editor and the MIDI info and level popups.</summary>
    public class MidiEditorTests : GameTest
    {
        /// <summary>The notes the game reads for the stage, as MidiHelper gives them.</summary>
        private static List<NoteData> NotesOf(Stage stage)
        {
            List<NoteData> notes = null;
            // The returned routine is started on the scene's MidiHelper, and frames are stepped
            // until its callback sets notes, failing after 3 s.
            var routine = MidiHelper.GetNoteDatas(stage, e => notes = e);
            Object.FindObjectOfType<MidiHelper>().StartCoroutine(routine);
            Assert.True(Engine.RunUntil(() => notes != null, 3f));
            return notes;
        }

        /// <summary>From the start, opens the editor on the current stage and waits for its markers.</summary>
        private static void OpenEditor()
        {
            Do("click btnMidiEditor");
            // The editor is open once a MapController exists with at least one marker; the extra
            // 0.5 s gives the screen time to show them.
            Assert.True(Engine.RunUntil(() => MapController.instance && MapController.instance.noteEditors.Count > 0, 3f));
            Engine.Run(0.5f);
        }

        private static string[] MarkerTimes()
        {
            // Each marker shows a timeNote line, and these come in screen order, so two such lists
            // can be compared by position.
            return Commands.Screen().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("timeNote ")).ToArray();
        }

        [Fact]
        public void EditorOpenedOnAStageShowsOneMarkerPerNote()
        {
            StartGame();
            List<NoteData> notes = NotesOf(GameManager.curStage);

            OpenEditor();

            // A start marker at 0 and an end marker 3 s after the last note bracket the notes.
            var times = new[] { 0f }.Concat(notes.Select(n => n.atTime)).Concat(new[] { notes.Last().atTime + 3 });
            Assert.Equal(times.Select(t => $"timeNote \"{t:0.##}\""), MarkerTimes());
            string[] shown = Commands.Screen().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("typeNote ") || l.StartsWith("keyNote ")).ToArray();
            // Each marker shows a type line and a key line. Skip(2) drops the start marker's pair
            // and SkipLast(2) drops the end marker's, leaving one pair per note in note order.
            Assert.Equal(notes.SelectMany(n => new[] { $"typeNote \"{(NoteType)n.noteType}\"", $"keyNote \"{(NoteKey)n.noteKey}\"" }), shown.Skip(2).SkipLast(2));
            // The menu's MIDI tools and stage list are hidden while the editor is open.
            Assert.Null(Engine.FindGameObject("MidiTools", false));
            Assert.Null(Engine.FindGameObject("StageList", false));
        }

        [Fact]
        public void NoteAddedAndSavedIsInTheMidiReadBack()
        {
            StartGame();
            Stage stage = GameManager.curStage;
            OpenEditor();

            Do("click btnAddNote");
            Engine.Run(0.5f);
            // The new note's fields are typed in as time 0.45 s, type Multi and key High, then
            // applied with btnUpdate.
            Do("type ifTime 0.45");
            Do("type ddNoteType Multi");
            Do("type ddNoteKey High");
            Do("click btnUpdate");
            Engine.Run(0.5f);
            Assert.Contains("timeNote \"0.45\"", MarkerTimes());
            Do("click btnSave");

            // The save writes under the data path's Resources folder and points the stage's
            // urlMidi at that file.
            Assert.StartsWith(Path.Combine(DataPath, "Resources"), Path.GetFullPath(stage.urlMidi));
            // Single with a 0.01 s tolerance: exactly one note read back sits at 0.45 s.
            NoteData added = NotesOf(stage).Single(n => Mathf.Abs(n.atTime - 0.45f) < 0.01f);
            Assert.Equal((int)NoteType.Multi, added.noteType);
            Assert.Equal((int)NoteKey.High, added.noteKey);
            Assert.Equal(stage.urlMidi, StorageHelper.LoadData<UserData>("userData").stages.Single(s => s.id == stage.id).urlMidi);
        }

        [Fact]
        public void SavedMapReadsBackWithoutItsMarkers()
        {
            StartGame();
            Stage stage = GameManager.curStage;
            List<NoteData> notes = NotesOf(stage);
            OpenEditor();

            Do("click btnSave");

            List<NoteData> saved = NotesOf(stage);
            // Saving unchanged keeps the note count and last time, so the start and end markers
            // are not written as notes.
            Assert.Equal(notes.Count, saved.Count);
            Assert.Equal(notes.Last().atTime, saved.Last().atTime, 2);
        }

        [Fact]
        public void SaveWithNoMapLoadedKeepsTheStagesMidi()
        {
            StartGame();
            Stage stage = GameManager.curStage;
            // The stage points at a MIDI file that does not exist, so the editor has no map to
            // load; missing keeps the path for the check.
            string missing = stage.urlMidi = Path.Combine(DataPath, "gone.mid");
            Do("click btnMidiEditor", "run 1");

            Do("click btnSave");

            Assert.Equal(missing, stage.urlMidi);
        }

        [Fact]
        public void ClosingAndReopeningTheEditorWorks()
        {
            StartGame();
            OpenEditor();
            MapController first = MapController.instance;
            string[] markers = MarkerTimes();

            Do("click btnClose");
            // Closing removes the editor objects and the main menu object, and shows the MIDI
            // tools and stage list.
            Engine.Run(0.5f);
            Assert.Null(Engine.FindGameObject("MidiEditorGameObjects", true));
            Assert.Null(Engine.FindGameObject("UIMainMenu", false));
            Assert.NotNull(Engine.FindGameObject("MidiTools", false));
            Assert.NotNull(Engine.FindGameObject("StageList", false));

            OpenEditor();
            // Reopening builds a new MapController that shows the same markers, and no exception
            // is recorded.
            Assert.NotSame(first, MapController.instance);
            Assert.Equal(markers, MarkerTimes());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PlayScrollsTheLaneUntilPaused()
        {
            StartGame();
            OpenEditor();

            Do("click btnPlay");
            Engine.Run(1f);
            Assert.Equal("Pause", Engine.FindGameObject("btnPlay/Text", false).GetComponent<Text>().text);
            Assert.Null(Engine.FindGameObject("btnAddNote", false));
            Do("click btnPlay");
            // The map time is read just after pausing, and a further second must leave it
            // unchanged.
            float at = MapController.instance.currMapTime;
            Engine.Run(1f);

            Assert.InRange(at, 0.6f, 1.2f); // the heard song starts after the player's latency
            Assert.Equal(at, MapController.instance.currMapTime);
            Assert.NotNull(Engine.FindGameObject("btnAddNote", false));
        }

        [Fact]
        public void TappingANoteEditsItsTypeAndKey()
        {
            StartGame();
            OpenEditor();
            // The second marker, whose index the note panel shows as 1.
            GameObject marker = MapController.instance.noteEditors[1].gameObject;

            Do("tap " + marker.name);
            Engine.Run(0.5f);
            Assert.Equal("1", Engine.FindGameObject("UINoteEditor/txtIndex", false).GetComponent<Text>().text);
            Do("type ddNoteType Multi");
            Do("type ddNoteKey Mid");
            Do("click btnUpdate");
            Engine.Run(0.5f);

            // The marker's own text meshes show the new type and key, and the panel has closed.
            Assert.Equal("Multi", MapController.instance.noteEditors[1].transform.Find("typeNote").GetComponent<TextMesh>().text);
            Assert.Equal("Mid", MapController.instance.noteEditors[1].transform.Find("keyNote").GetComponent<TextMesh>().text);
            Assert.Null(Engine.FindGameObject("UINoteEditor", false));
        }

        [Fact]
        public void TappingANoteLetsItBeDeleted()
        {
            StartGame();
            OpenEditor();
            string[] before = MarkerTimes();

            Do("tap " + MapController.instance.noteEditors[1].name);
            Engine.Run(0.5f);
            Do("click btnDelete");
            Engine.Run(0.5f);

            Assert.Equal(before.Where((t, i) => i != 1), MarkerTimes());
        }

        [Fact]
        public void EditorWithoutACurrentStageMakesNothing()
        {
            StartGame();
            GameManager.curStage = null;

            Do("click btnMidiEditor");
            Engine.Run(0.5f);

            Assert.Null(Engine.FindGameObject("MidiEditorGameObjects", true));
            Assert.Contains(Engine.Logs, l => l.Contains("currTrack == null"));
        }

        [Fact]
        public void MidiInfoPopupShowsTheStagesMidi()
        {
            StartGame();
            List<NoteData> notes = NotesOf(GameManager.curStage);

            Do("click btnMidiInfo");
            Text info = Object.FindObjectOfType<PopupMidiInfoController>().GetComponentInChildren<Text>();
            // The popup fills its text after a read. Its first line is the stage name, then the
            // MIDI path under tracks/ named by the stage id.
            Assert.True(Engine.RunUntil(() => info.text.Contains("Notes"), 3f));

            Assert.StartsWith(GameManager.curStage.name + "\nMIDI: tracks/" + GameManager.curStage.id + ".mid", info.text);
            Assert.Contains("Notes: " + notes.Count, info.text);
            Assert.Contains($"Length: {notes.Last().atTime:0.##} s", info.text);
        }

        [Fact]
        public void MidiLevelPopupShowsTheStagesNotesByLevel()
        {
            StartGame();
            Stage stage = GameManager.curStage;
            // A clone set to SuperHard reads the stage at that level, giving the count the popup
            // should list.
            var hard = Stage.Clone(stage);
            hard.midiType = (int)MidiHelper.MidiType.SuperHard;
            int hardNotes = NotesOf(hard).Count;

            Do("click btnMidiLevel");
            Text levels = Object.FindObjectOfType<PopupMidiLevelController>().GetComponentInChildren<Text>();
            Assert.True(Engine.RunUntil(() => levels.text.Contains("SuperHard"), 3f));

            Assert.StartsWith(stage.name, levels.text);
            // The game reads every stage at the default level (ReOrderStage sets it).
            Assert.Contains("> Default: " + NotesOf(stage).Count + " notes", levels.text);
            Assert.Contains("SuperHard: " + hardNotes + " notes", levels.text);
        }

        [Fact]
        public void MidiLevelPopupReadsALocalMidiAtEachLevel()
        {
            StartGame();
            Stage stage = GameManager.curStage;
            var easy = Stage.Clone(stage);
            easy.midiType = (int)MidiHelper.MidiType.SuperEasy;
            int easyNotes = NotesOf(easy).Count;
            // The easy count must differ from the default one, so the assert below shows the popup
            // read the local file at the easy level.
            Assert.NotEqual(NotesOf(stage).Count, easyNotes);
            // The same song and MIDI as local files, as the stage editor saves them.
            string tracks = Path.Combine(System.AppContext.BaseDirectory, "Resources", "tracks", stage.id);
            // UpdateStage points the stage at the song and MIDI as local files in the test
            // output's Resources/tracks folder.
            GameManager.UpdateStage(stage.id, stage.name, stage.nameSub, tracks + ".wav", tracks + ".mid.bytes");

            Do("click btnMidiLevel");
            Text levels = Object.FindObjectOfType<PopupMidiLevelController>().GetComponentInChildren<Text>();
            Assert.True(Engine.RunUntil(() => levels.text.Contains("Default"), 3f));

            Assert.Contains("SuperEasy: " + easyNotes + " notes", levels.text);
        }
    }
}
