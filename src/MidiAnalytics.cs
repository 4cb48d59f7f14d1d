/*
 * Holds a song's notes as NoteData and answers timing queries over them: the gap between
 * neighbours, the smallest gap, notes close to their predecessor, fixed-length runs of fast notes,
 * and note counts per equal time slice. The byte constructor takes notes from MidiHelper as they
 * are. The list constructor first filters the notes and sets timeNextNote on them, and segment
 * grouping needs that field together with maxDelta. initSegmentNotes must run before
 * getChainNotes(int); getXmax runs it on demand.
 */
using MidiJack;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorvoTor;

public class MidiAnalytics
{
    /// <summary>
    /// Assumed to be in ascending atTime order: getTotalTime takes the last note's time, and
    /// getPart stops at the first note past a slice.
    /// </summary>
    List<NoteData> noteDatas;
    /// <summary>
    /// Not assigned in this class; ReportMidiAnalytics reads it for the file name column.
    /// </summary>
    public string fileName;
    public float minDelta;
    public float maxDelta;
    /// <summary>
    /// Size of the longest segment. A value of 0 means either not yet computed or no segments
    /// found, and getXmax recomputes in both cases.
    /// </summary>
    private int xMax;
    private List<List<NoteData>> segmentNotes;

    public MidiAnalytics(byte[] byteNotes)
    {
        GetNotes(byteNotes);
    }

    public MidiAnalytics(List<NoteData> notes, float _minDelta, float _maxDelta)
    {
        List<NoteData> filter = MidiHelper.filterByMindelta(notes, _minDelta);
        noteDatas = MidiHelper.updateTimeNextNote(filter);
        minDelta = _minDelta;
        maxDelta = _maxDelta;
    }

    void GetNotes(byte[] byteNotes)
    {
        // noteDatas is set only when MidiHelper invokes this callback; getTotalNotes guards
        // against it still being null.
        MidiHelper.GetNotes((notes) =>
        {
            noteDatas = notes;
        }, -1, byteNotes);
    }

    float getTimeBetweenNotes(int i, int j)
    {
        return Math.Abs(noteDatas[i].atTime - noteDatas[j].atTime);
    }

    bool checkPartChain(int indexNote, int totalNote, float deltaTime)
    {
        bool check = true;
        // Checks the totalNote - 1 gaps inside the window. Notes at 0, 0.1 and 0.25 with deltaTime
        // 0.2 have gaps of 0.1 and 0.15, so they form a chain.
        for (int i = 0; i < totalNote - 1; i++)
        {
            float deltaTime_i = getTimeBetweenNotes(indexNote + i, indexNote + i + 1);
            if (deltaTime_i > deltaTime)
            {
                check = false;
                break;
            }
        }
        return check;
    }

    NoteData[] getPartChain(int indexNote, int totalNote)
    {
        NoteData[] noteDatasPartChain = new NoteData[totalNote];
        for (int i = 0; i < totalNote; i++)
        {
            noteDatasPartChain[i] = noteDatas[indexNote + i];
        }
        return noteDatasPartChain;
    }

    private List<List<NoteData>> getSegmentNotes()
    {
        segmentNotes = new List<List<NoteData>>();
        for (int i = 0; i < noteDatas.Count; i++)
        {
            int indexEndChain = findChain(i);
            // findChain returns i itself when note i already has a long gap after it, so such a
            // lone note forms no segment.
            if (indexEndChain > i)
            {
                segmentNotes.Add(getSegmentNote(i, indexEndChain));
                // Jumps to the segment's end, and the loop increment starts the next search at the
                // note after it, so segments never share notes.
                i = indexEndChain;
            }
        }
        return segmentNotes;
    }

    private List<NoteData> getSegmentNote(int indexStartChain, int indexEndChain)
    {
        List<NoteData> notesInChain = new List<NoteData>();
        for (int j = indexStartChain; j <= indexEndChain; j++)
        {
            notesInChain.Add(noteDatas[j]);
        }
        return notesInChain;
    }

    /// <summary>
    /// Returns the first index from indexCheck whose timeNextNote exceeds maxDelta, so a segment
    /// ends on the note followed by a long gap; if none is found it runs to the last note. With
    /// timeNextNote 0.1, 0.1, 0.5, 0.1, 0.1 and maxDelta 0.3, the segments are 0..2 and 3..4.
    /// </summary>
    private int findChain(int indexCheck)
    {
        for (int j = indexCheck; j < noteDatas.Count; j++)
        {
            if (noteDatas[j].timeNextNote > maxDelta)
            {
                return j;
            }
        }
        return noteDatas.Count - 1;
    }

    private List<NoteData> getPart(int indexPart, float timePerPart)
    {
        List<NoteData> notesInPath = new List<NoteData>();
        float minTime = indexPart * timePerPart;
        float maxTime = (indexPart + 1) * timePerPart;
        for (int i = 0; i < noteDatas.Count; i++)
        {
            NoteData nd = noteDatas[i];
            if (nd.atTime < minTime) continue;
            if (nd.atTime > maxTime) break;
            // Both bounds are inclusive, so a note exactly on a slice boundary is counted in both
            // neighbouring slices.
            if (minTime <= nd.atTime && nd.atTime <= maxTime)
            {
                notesInPath.Add(nd);
            }
        }
        return notesInPath;
    }

    public int getTotalNotes()
    {
        if (noteDatas != null)
        {
            return noteDatas.Count;
        }
        else
        {
            return 0;
        }
    }

    public float getTotalTime()
    {
        // Requires at least one note.
        return noteDatas[noteDatas.Count - 1].atTime;
    }

    public float getMinDelta()
    {
        // Starts from the first gap, so the first note's own time never counts as a gap. One
        // note or none gives 0.
        float minDelta = 0f;
        for (int i = 1; i < noteDatas.Count; i++)
        {
            if (i == 1)
            {
                minDelta = noteDatas[i].atTime - noteDatas[i - 1].atTime;
            }
            else
            {
                float delta = noteDatas[i].atTime - noteDatas[i - 1].atTime;
                if (delta < minDelta)
                {
                    minDelta = delta;
                }
            }
        }
        return minDelta;
    }

    public List<NoteData> getNoteHasMinDelta(float deltaTime)
    {
        List<NoteData> noteDataMinDelta = new List<NoteData>();
        for (int i = 1; i < noteDatas.Count; i++)
        {
            float delta = noteDatas[i].atTime - noteDatas[i - 1].atTime;
            if (delta <= deltaTime)
            {
                // The later note of each close pair is collected, so the first note is never
                // included and a run of three close notes adds two.
                noteDataMinDelta.Add(noteDatas[i]);
            }
        }
        return noteDataMinDelta;
    }

    public List<NoteData[]> getChainNotes(int totalNote, float deltaTime)
    {
        List<NoteData[]> chainNotes = new List<NoteData[]>();
        // With 10 notes and totalNote 3 the start indices run 0 to 7, so the final window ends on
        // the last note. Windows overlap, so a run of 4 fast notes gives two X3 chains.
        for (int i = 0; i <= noteDatas.Count - totalNote; i++)
        {
            if (checkPartChain(i, totalNote, deltaTime))
            {
                NoteData[] noteDatasPart = getPartChain(i, totalNote);
                chainNotes.Add(noteDatasPart);
            }
        }
        return chainNotes;
    }

    public List<NoteData> getSpecialNotes(float deltaTimeBeforeNote, float deltaTimeAfterNote)
    {
        List<NoteData> specialNotes = new List<NoteData>();
        // Only interior notes qualify, because both a previous and a next note are needed.
        for (int i = 1; i < noteDatas.Count - 1; i++)
        {
            if (getTimeBetweenNotes(i, i - 1) <= deltaTimeBeforeNote && getTimeBetweenNotes(i, i + 1) <= deltaTimeAfterNote)
            {
                specialNotes.Add(noteDatas[i]);
            }
        }
        return specialNotes;
    }

    public List<List<NoteData>> getNotesByParts(int totalPart)
    {
        List<List<NoteData>> notesByParts = new List<List<NoteData>>();
        // With the last note at 60 s and totalPart 20, each slice spans 3 s: slice 0 covers 0 to
        // 3, and slice 19 covers 57 to 60 and holds the last note.
        float timePerPart = getTotalTime() / totalPart;
        for (int i = 0; i < totalPart; i++)
        {
            List<NoteData> noteDatasByParts = getPart(i, timePerPart);
            notesByParts.Add(noteDatasByParts);
        }
        return notesByParts;
    }

    public int getXmax()
    {
        // An empty result also leaves xMax at 0, so segment grouping is redone on every call until
        // a segment exists.
        if (xMax <= 0)
        {
            initSegmentNotes();
        }
        return xMax;
    }

    public void initSegmentNotes()
    {
        segmentNotes = getSegmentNotes();
        if (segmentNotes == null || segmentNotes.Count == 0)
        {
            xMax = 0;
            return;
        }
        xMax = segmentNotes.Max(s => s.Count);
    }
    /// <summary>
    /// Get notesList by total notes. 
    /// You need to initial before use!
    /// </summary>
    /// <param name="totalNote">Total notes in 1 list</param>
    /// <returns>List notes</returns>
    public List<List<NoteData>> getChainNotes(int totalNote)
    {
        if (minDelta < 0 || maxDelta < 0)
        {
            Debug.LogError("minDelta<0||maxDelta<0");
            return null;
        }
        if (segmentNotes == null || segmentNotes.Count == 0)
        {
            Debug.LogError("[getChainNotes] Please run initSegmentNotes first!");
            return null;
        }
        // Unlike the overlapping windows of the other overload, these are whole segments whose
        // length equals totalNote exactly, so a segment of 4 never counts as a chain of 3.
        return segmentNotes.Where(s => s.Count == totalNote).ToList();
    }
}
