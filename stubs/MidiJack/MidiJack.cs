// Stand-in for the MidiJack library (MIDI input for Unity): src names only its namespace (using
// directives in MidiAnalytics.cs and ReportMidiAnalytics.cs), none of its types.
namespace MidiJack
{
    internal static class NamespaceMarker { }
}
