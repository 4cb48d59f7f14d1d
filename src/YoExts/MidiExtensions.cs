/*
 * Builds NoteData lists from a MIDI track's note-on events or from an already parsed note list,
 * one entry per note.
 */
using System.Collections.Generic;
using System.Linq;
using MidiCS;
using UnityEngine;

namespace YoExts
{
    public static class MidiExtensions
    {
        /// <summary>The track's note-ons as notes: time in seconds, key and type as MidiUtils writes them.</summary>
        public static List<NoteData> MidiToNoteData(this MidiTrack track)
        {
            // Sorted by time, with equal times keeping message order; keys clamp to 0..2 above
            // MidiUtils.BaseNote, so BaseNote + 5 gives 2 and a note below it gives 0, and channel
            // 1 gives type 0 while channel 2 or above gives 1.
            return track.Messages.OfType<MidiCS.Events.NoteOnEvent>()
                .OrderBy(n => n.Time)
                .Select(n => new NoteData
                {
                    atTime = (float)n.Time,
                    noteKey = Mathf.Clamp(n.Note - MidiUtils.BaseNote, 0, 2),
                    noteType = Mathf.Clamp(n.Channel - 1, 0, 1),
                    duration = n.Duration
                }).ToList();
        }

        /// <summary>
        /// Keeps the list's order, unsorted, and fills numOfNotesAppear from count, which the track
        /// overload leaves unset.
        /// </summary>
        public static List<NoteData> MidiToNoteData(this List<Evvezo.Data.Note> notes)
        {
            return notes.Select(n => new NoteData
            {
                atTime = n.time,
                noteKey = n.key,
                noteType = (int)n.type,
                duration = n.duration,
                numOfNotesAppear = n.count
            }).ToList();
        }
    }
}
