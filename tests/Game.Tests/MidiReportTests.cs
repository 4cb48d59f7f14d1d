/*
 * Drives the MIDI report tool scene end to end. Each test generates or writes a MIDI file under
 * the test data folder, and Process types its path and a reports folder into the tool, runs any
 * further commands and clicks process. The test then checks the results text, the engine logs and
 * the single CSV the tool wrote.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using Stubs;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MidiReportTests : GameTest
    {
        private string Process(string midi, params string[] more)
        {
            // The scene is loaded and stepped one frame before any command, so its objects exist
            // when the typed commands look them up.
            Engine.LoadSceneNow(Scenes.ToolScene("midireport"));
            Engine.Step();
            var lines = new List<string> { "type urlMidi " + midi, "type urlReport " + Path.Combine(DataPath, "reports") };
            // Commands run in order, with the process click last so it sees every typed value; the
            // results text is read right after it, with no frames stepped.
            foreach (string line in lines.Concat(more).Append("click btnProcess")) Commands.Execute(line, TextWriter.Null);
            return Engine.FindGameObject("txtResults", false).GetComponent<Text>().text;
        }

        [Fact]
        public void ReportRowHoldsTheGapsOfAGeneratedMidi()
        {
            // Gaps 0.5, 0.25, 0.25, 0.25, 0.75, 1; time scale 2 makes gaps up to 0.5 fast.
            var times = new[] { 1f, 1.5f, 1.75f, 2f, 2.25f, 3f, 4f };
            string midi = Path.Combine(DataPath, "gaps.mid");
            MidiUtils.NoteDataToFileMidi(null, midi, times.Select(t => new NoteData { atTime = t }).ToList());

            // With four parts over the 4 s song, part 1 holds the note at 1, part 2 those from 1
            // to 2 (four), part 3 those from 2 to 3 (three) and part 4 those at 3 and 4 (two),
            // giving the 1,4,3,2 in the row.
            string log = Process(midi, "type ifTotalPart 4");

            Assert.EndsWith("Finished process!\n", log);
            string[] csv = File.ReadAllLines(Directory.GetFiles(Path.Combine(DataPath, "reports"), "Report_Midi_Analytics_*.csv").Single());
            Assert.Equal("index,File Name,Total notes,Length,Min Delta,Min Count,Notes per Percent,,,,X3,X5,X9", csv[0]);
            Assert.Equal(",,,,,,1,2,3,4,", csv[1]);
            // Parts of 1 s share their boundary notes; X3 and X5 count overlapping fast windows.
            Assert.Equal("0,gaps,7,4,0.25,4,1,4,3,2,3,1,0,", csv[2]);
            Assert.True(Engine.FindGameObject("btnOpenReport", false).GetComponent<Button>().interactable);
        }

        [Fact]
        public void MinDeltaOfASongStartingAtZeroIsItsSmallestGap()
        {
            string midi = Path.Combine(DataPath, "zero.mid");
            MidiUtils.NoteDataToFileMidi(null, midi, new[] { 0f, 0.5f, 0.75f, 1.5f }.Select(t => new NoteData { atTime = t }).ToList());

            Process(midi);

            // Row index 2 is the first data row after the two header rows, and field 4 is Min
            // Delta; the gaps 0.5, 0.25 and 0.75 give 0.25.
            string[] row = File.ReadAllLines(Directory.GetFiles(Path.Combine(DataPath, "reports"), "*.csv").Single())[2].Split(',');
            Assert.Equal("0.25", row[4]);
        }

        [Fact]
        public void UnreadableFileIsReportedInTheLog()
        {
            string bad = Path.Combine(DataPath, "bad.mid");
            Directory.CreateDirectory(DataPath);
            File.WriteAllText(bad, "not a midi file");

            string log = Process(bad);

            Assert.Contains("Error: [GetNotes] Ex: MidiFile Null", Engine.Logs);
            Assert.DoesNotContain("Finished process!", log);
            // The report's file is made, then the missing notes stop the export at the row's length.
            string csv = Directory.GetFiles(Path.Combine(DataPath, "reports"), "*.csv").Single();
            Assert.EndsWith("\n0,bad,0,", File.ReadAllText(csv));
        }
    }
}
