// Stand-in for the MidiCS library's reader and file model (MidiCS): reads a Standard MIDI File
// through NAudio.Midi into tracks of events, with each event's time in ticks and in seconds
// (from the file's tempo map).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidiCS.Events;
using UnityEngine;
using NMidi = NAudio.Midi;

namespace MidiCS
{
    public static class MidiFileReader
    {
        /// <summary>The file in data; null (warning logged) when it is not a MIDI file.</summary>
        public static MidiFile FromBytes(byte[] data)
        {
            try
            {
                var source = new NMidi.MidiFile(new MemoryStream(data ?? new byte[0]), false);
                var file = new MidiFile(source.FileFormat, source.DeltaTicksPerQuarterNote);
                var tempos = Enumerable.Range(0, source.Tracks).SelectMany(t => source.Events[t]).OfType<NMidi.TempoEvent>()
                    .OrderBy(e => e.AbsoluteTime).Select(e => (tick: e.AbsoluteTime, microsPerQuarter: e.MicrosecondsPerQuarterNote)).ToList();
                Func<long, double> seconds = tick => TicksToSeconds(tick, tempos, source.DeltaTicksPerQuarterNote);
                for (int t = 0; t < source.Tracks; t++)
                {
                    var track = new MidiTrack();
                    foreach (NMidi.MidiEvent e in source.Events[t])
                    {
                        MidiEvent m;
                        if (e is NMidi.NoteOnEvent on && on.Velocity > 0)
                        {
                            long length = on.OffEvent != null ? on.NoteLength : 0;
                            m = new NoteOnEvent(on.NoteNumber, on.Velocity, length, seconds(e.AbsoluteTime + length) - seconds(e.AbsoluteTime));
                        }
                        else m = new MidiEvent();
                        m.DeltaTime = e.DeltaTime;
                        m.AbsoluteTime = e.AbsoluteTime;
                        m.Time = seconds(e.AbsoluteTime);
                        m.Channel = e.Channel;
                        track.Messages.Add(m);
                    }
                    file.Tracks.Add(track);
                }
                return file;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[MidiCS] not a MIDI file: " + e.Message);
                return null;
            }
        }

        private static double TicksToSeconds(long tick, List<(long tick, int microsPerQuarter)> tempos, int ticksPerQuarter)
        {
            double seconds = 0;
            long at = 0;
            int micros = 500000; // 120 BPM until the first tempo event
            foreach (var t in tempos)
            {
                if (t.tick >= tick) break;
                seconds += (t.tick - at) * micros / 1e6 / ticksPerQuarter;
                at = t.tick;
                micros = t.microsPerQuarter;
            }
            return seconds + (tick - at) * micros / 1e6 / ticksPerQuarter;
        }
    }

    public sealed class MidiFile
    {
        public int Format { get; private set; }
        public int TicksPerQuarterNote { get; private set; }
        public List<MidiTrack> Tracks { get; } = new List<MidiTrack>();

        internal MidiFile(int format, int ticksPerQuarterNote) { Format = format; TicksPerQuarterNote = ticksPerQuarterNote; }
    }

    public sealed class MidiTrack
    {
        public List<MidiEvent> Messages { get; } = new List<MidiEvent>();
    }
}
