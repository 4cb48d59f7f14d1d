// The MIDI report tool's scene (the host's part, standing in for Unity's scene file): the report
// screen and the analytics example; the inputs the code parses hold their default text.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterMidiReport() { AddTool("midireport", BuildMidiReport); }

        private static void BuildMidiReport()
        {
            var report = Root<UIMidiAnalyticsController>("MidiAnalytics");
            DefaultInput(report, "ifTotalPart", "20");
            DefaultInput(report, "ifTimeScale", "2");
            Root<ExampleMidiAnalyticsScript>("ExampleMidiAnalytics");
        }

        /// <summary>An input field the scene data holds with its text, in the owner's serialized field.</summary>
        private static void DefaultInput(Component owner, string field, string text)
        {
            InputField input = Child<InputField>(owner.transform, field);
            input.text = text;
            Set(owner, field, input);
        }
    }
}
