// Stand-in for the MidiCS library's events (MidiCS.Events): an event's channel and time (delta
// and absolute ticks, seconds from the start); NoteOnEvent adds the note, its velocity and its
// length (up to the matching note-off) in ticks and seconds.
namespace MidiCS.Events
{
    public class MidiEvent
    {
        internal MidiEvent() { }
        public int Channel { get; internal set; }
        public long DeltaTime { get; internal set; }
        public long AbsoluteTime { get; internal set; }
        /// <summary>Seconds from the start of the file.</summary>
        public double Time { get; internal set; }
    }

    public sealed class NoteOnEvent : MidiEvent
    {
        public int Note { get; private set; }
        public int Velocity { get; private set; }
        /// <summary>Ticks to the matching note-off (0 when there is none).</summary>
        public long Length { get; private set; }
        /// <summary>Seconds to the matching note-off (0 when there is none).</summary>
        public double Duration { get; private set; }

        internal NoteOnEvent(int note, int velocity, long length, double duration)
        {
            Note = note; Velocity = velocity; Length = length; Duration = duration;
        }
    }
}
