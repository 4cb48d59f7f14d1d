/*
 * Turns audio or MIDI data into lists of NoteData for gameplay. Audio analysis runs through the
 * attached RhythmTool: a coroutine sets its clip, waits until the SongLoaded handler moves the
 * shared static status to Loaded, then collects onset times for the low, mid and high bands. MIDI
 * bytes come from a bundled resource, a download or a local file. They are parsed either by
 * reading the first note track directly or by a difficulty-based generator, and each path reports
 * back through callbacks. The static members rely on the component instance, so Awake and Start
 * must have run before any static loader is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Evvezo.Data;
using MidiCS;
using UnityEngine;
using YoExts;

[RequireComponent(typeof(RhythmTool))]
public class MidiHelper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static method that starts a coroutine runs it on this instance, so only
    /// the last awakened component is used.
    /// </summary>
    private static MidiHelper instance;
    private static RhythmTool rhythmTool = null;
    public static Status status;

    public enum Status
    {
        Error = -1,
        Loading,
        Loaded,
        AnalyzeProcess,
        Created
    }

    /// <summary>
    /// Carries RhythmTool's analysis progress to outside listeners; the value is passed through
    /// unchanged.
    /// </summary>
    public delegate void ProcessChangedEvent(float process = 0);

    public static event ProcessChangedEvent OnProcessChanged;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Keeps a RhythmTool already stored by an earlier instance instead of replacing it with
        // this object's own.
        rhythmTool = rhythmTool == null ? GetComponent<RhythmTool>() : rhythmTool;
        if (rhythmTool)
        {
            // The wait loop in DoGetTimeNotes only ends when this handler moves status away from
            // Loading.
            rhythmTool.SongLoaded += () =>
            {
                status = Status.Loaded;
            };
            rhythmTool.AnalyzeProcess += process =>
            {
                OnProcessChanged?.Invoke(process);
            };

        }
    }

    /// <summary>
    /// Chains onset extraction with MIDI writing: the three band lists go to MidiUtils for
    /// conversion, and onDone receives the result of the file write.
    /// </summary>
    public static void AudioClipToMidiFile(Action<bool> onDone, AudioClip audioClip, string pathFile = null, float minStrength = 5, float maxStrength = 20)
    {
        GetTimeNotes(list =>
        {
            var noteDatas = MidiUtils.convertToNoteDatas(list);
            MidiUtils.NoteDataToFileMidi(onDone, pathFile, noteDatas);
        }, audioClip, minStrength, maxStrength);
    }

    #region Extract TimeNote

    public static void GetTimeNotes(Action<List<float>[]> onDone, AudioClip _audioClip, float minStrength = 5, float maxStrength = 20)
    {
        instance.StartCoroutine(DoGetTimeNotes(onDone, _audioClip, minStrength, maxStrength));
    }

    private static IEnumerator DoGetTimeNotes(Action<List<float>[]> onDone, AudioClip _audioClip, float minStrength = 5, float maxStrength = 20)
    {
        status = Status.Loading;
        // preAnalyze is on only while this clip loads and is switched off again once status leaves
        // Loading.
        rhythmTool.preAnalyze = true;
        rhythmTool.audioClip = _audioClip;
        // Yields one frame at a time; if SongLoaded never fires, the coroutine keeps waiting and
        // onDone is never called.
        while (status == Status.Loading)
        {
            yield return null;
        }
        rhythmTool.preAnalyze = false;
        // Index 0 holds low-band times, 1 mid and 2 high.
        List<float>[] result = new List<float>[3];
        result[0] = new List<float>();
        result[1] = new List<float>();
        result[2] = new List<float>();
        foreach (var item in rhythmTool.low.onsets.Values)
        {
            // An onset is kept when its rank is at least 4 or its strength reaches maxStrength;
            // either test alone is enough. Frame index times frame length gives seconds, e.g.
            // index 150 with a 0.02 s frame gives 3.0 s.
            if (item.rank >= 4 || item.strength >= maxStrength)
            {
                float time = item.index * rhythmTool.getFrameLength();
                result[0].Add(time);
            }
        }

        foreach (var item in rhythmTool.mid.onsets.Values)
        {
            if (item.rank >= 4 || item.strength >= maxStrength)
            {
                float time = item.index * rhythmTool.getFrameLength();
                result[1].Add(time);
            }
        }

        foreach (var item in rhythmTool.high.onsets.Values)
        {
            if (item.rank >= 4 || item.strength >= maxStrength)
            {
                float time = item.index * rhythmTool.getFrameLength();
                result[2].Add(time);
            }
        }
        onDone?.Invoke(result);
    }

    #endregion
    public enum MidiType
    {
        Default = -1,
        SuperEasy = 0,
        Easy = 1,
        Normal = 2,
        Advanced = 3,
        SuperHard = 4
    }

    /// <summary>
    /// Loads a bundled MIDI asset by name on the component's coroutine runner; see
    /// DoLoadMidiResource for the callback values.
    /// </summary>
    public static void LoadMidi(Action<float, List<NoteData>> actionOnLoad, string fileName, int midiType = -1, bool isAsync = true)
    {
        instance.StartCoroutine(DoLoadMidiResource(actionOnLoad, fileName, midiType, isAsync));
    }

    #region NotesData
    public static IEnumerator GetNoteDatas(Track track, Action<List<NoteData>> notes)
    {
        var fileName = track.id + ".mid";
        // No MIDI URL means a bundled resource named after the track id; an http MIDI URL means
        // download; otherwise urlMidi is a local path.
        if (string.IsNullOrEmpty(track.urlMidi))
        {
            // The status float is dropped in each branch, so the caller only sees the note list,
            // which is null on any failure.
            yield return DoLoadMidiResource((s, e) => { notes.Invoke(e); }, fileName, track.midiType);
        }
        else if (track.urlMidi.Contains("http"))
        {
            yield return DoLoadMidiOnline((s, e) => { notes.Invoke(e); }, track.urlMidi, fileName, track.midiType);
        }
        else
        {
            var pathFile = track.urlMidi;
            yield return DoLoadMidiOffline((s, e) => { notes.Invoke(e); }, pathFile, track.midiType);
        }
    }

    /// <summary>
    /// Reads tracks/ plus fileName as a TextAsset, either asynchronously or synchronously depending
    /// on isAsync, and hands its bytes to getNotesFromBytes. A failed or empty load gives
    /// actionOnLoad -1 and null; the helper reports success as status 1.
    /// </summary>
    public static IEnumerator DoLoadMidiResource(
      Action<float, List<NoteData>> actionOnLoad, string fileName, int midiType = -1, bool isAsync = true)
    {
        if (isAsync)
        {
            yield return WWWHelper.DoLoadResource<TextAsset>((status, result) =>
            {
                if (status == 1 && result != null)
                {
                    getNotesFromBytes(actionOnLoad, result.bytes, midiType);
                }
                else
                {
                    actionOnLoad.Invoke(-1, null);
                }
            }, "tracks/" + fileName);
        }
        else
        {
            yield return WWWHelper.DoLoadResourceSync<TextAsset>((status, result) =>
            {
                if (status == 1 && result != null)
                {
                    getNotesFromBytes(actionOnLoad, result.bytes, midiType);
                }
                else
                {
                    actionOnLoad.Invoke(-1, null);
                }
            }, "tracks/" + fileName);
        }
    }
    /// <summary>
    /// Downloads the bytes at urlMidi and parses them like the resource path, replying -1 and null
    /// if the fetch fails.
    /// </summary>
    public static IEnumerator DoLoadMidiOnline(
      Action<float, List<NoteData>> actionOnLoad, string urlMidi, string fileName, int midiType = -1)
    {
        yield return WWWHelper.DoGetContent<byte[]>((s, e) =>
        {
            if (s == 1 && e != null)
            {
                getNotesFromBytes(actionOnLoad, e, midiType);
            }
            else
            {
                actionOnLoad.Invoke(-1, null);
            }
        }, urlMidi, fileName, true);
    }

    /// <summary>
    /// Reads bytes from a local path with the same success test and failure reply as the other
    /// loaders.
    /// </summary>
    public static IEnumerator DoLoadMidiOffline(
      Action<float, List<NoteData>> actionOnLoad, string path, int midiType = -1)
    {
        yield return WWWHelper.DoLoadFile<byte[]>((s, e) =>
        {
            if(s == 1 && e != null)
            {
                getNotesFromBytes(actionOnLoad, e, midiType);
            }
            else
            {
                actionOnLoad.Invoke(-1, null);
            }
        }, path);
    }

    /// <summary>
    /// midiType -1 (Default) reads note events straight from the file, and any other value is
    /// handed to the generator as a difficulty. The float passed on is 1 once bytes were obtained,
    /// even if parsing then yields null, so callers must still check the list.
    /// </summary>
    public static void getNotesFromBytes(Action<float, List<NoteData>> actionOnLoad, byte[] bytes, int midiType = -1)
    {
        if (midiType == -1)
        {
            GetNotes(s =>
            {
                actionOnLoad.Invoke(1, s);
            }, midiType, bytes);
        }
        else
        {
            GetNotesByAma(s =>
            {
                actionOnLoad.Invoke(1, s);
            }, midiType, bytes);
        }
    }

    public static void GetNotes(Action<List<NoteData>> actionOnDone, int midiType, byte[] data)
    {
        var midiFile = MidiFileReader.FromBytes(data);

        if (midiFile != null)
        {
            // Only the first track that contains a note-on event is used; notes on any later track
            // are ignored.
            MidiTrack track = midiFile.Tracks.Where(t => t.Messages.Any(x => x is MidiCS.Events.NoteOnEvent)).FirstOrDefault();
            if (track != null)
            {
                var notes = track.MidiToNoteData();
                // An empty list is still passed on; only the log level differs.
                if (notes.Count > 0)
                    UILog.Log("[GetNotes]: Total: " + notes.Count + " Difficulty: " + ((MidiType)midiType));
                else
                    UILog.LogError("[GetNotes]: Total: " + notes.Count + " Difficulty: " + ((MidiType)midiType));
                actionOnDone.Invoke(notes);
            }
            else
            {
                actionOnDone.Invoke(null);
                UILog.LogError("[GetNotes] Ex: MidiTrack Null");
            }
        }
        else
        {
            actionOnDone.Invoke(null);
            UILog.LogError("[GetNotes] Ex: MidiFile Null");
        }
    }

    public static void GetNotesByAma(Action<List<NoteData>> actionOnDone, int midiType, byte[] data)
    {
        // The int is cast straight to the generator's difficulty enum, so the numeric value alone
        // selects the difficulty.
        Evvezo.Data.NoteGeneration.LoadFileContent(data, (Evvezo.Data.Difficulty)midiType, result =>
         {
             if (result != null && result.Count > 0)
                 UILog.Log("[GetNotesByAma]: Total: " + result.Count + " Difficulty: " + ((MidiType)midiType)
                 + " MultiCount: " + result.Count(x => x.type == Evvezo.Data.NoteDataType.Multi));
             else
                 UILog.LogError("[GetNotesByAma]: Total: " + (result == null ? 0 : result.Count) + " Difficulty: " + ((MidiType)midiType));
             // A null or empty result reaches the caller as null, the same reply the error
             // callback gives.
             if (result != null && result.Any())
                 actionOnDone.Invoke(result.MidiToNoteData());
             else
             {
                 actionOnDone.Invoke(null);
             }
         }, resError =>
         {
             UILog.LogError("[GetNotesByAma] Ex: " + resError);
             actionOnDone.Invoke(null);
         });
    }

    /// <summary>
    /// Fills timeNextNote in place with the gap to the following note and returns the same list, or
    /// null with an error log for null or empty input. With atTime 1.0, 1.5 and 2.5 the first two
    /// notes get 0.5 and 1.0.
    /// </summary>
    public static List<NoteData> updateTimeNextNote(List<NoteData> notes)
    {
        if (notes == null || notes.Count == 0)
        {
            Debug.LogError("[updateTimeNextNote] notes==null||notes.Count==0");
            return null;
        }

        for (int i = 0; i < notes.Count - 1; i++)
        {
            notes[i].timeNextNote = notes[i + 1].atTime - notes[i].atTime;
        }
        // The last note has no successor, so it receives this fixed value instead of a difference.
        notes[notes.Count - 1].timeNextNote = 1102;
        return notes;
    }

    /// <summary>
    /// Builds a new list without notes earlier than minDelta or closer than minDelta to the last
    /// kept note. With minDelta 0.3 and times 0.1, 0.4, 0.6, 0.8 it keeps 0.4 and 0.8: 0.1 is too
    /// early and 0.6 is only 0.2 after 0.4.
    /// </summary>
    public static List<NoteData> filterByMindelta(List<NoteData> notes, float minDelta)
    {
        List<NoteData> noteDatas = new List<NoteData>();
        for (int i = 0; i < notes.Count; i++)
        {
            var note = notes[i];
            if (note.atTime < minDelta) continue;

            if (noteDatas.Count == 0) noteDatas.Add(note);
            else
            {
                var noteLast = noteDatas[noteDatas.Count - 1];
                // Measuring from the last kept note rather than the previous input note is what
                // lets 0.8 survive in that example.
                if (note.atTime - noteLast.atTime >= minDelta) noteDatas.Add(note);
            }
        }
        return noteDatas;
    }
    #endregion
}
