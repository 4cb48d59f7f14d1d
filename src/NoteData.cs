/*
 * Mutable record for one note: time, key, type, duration, spectrum and gap to the next.
 */
using Evvezo.Data;
using UnityEngine;
using YoExts;

public class NoteData
{
    public float atTime;
    public int noteKey;
    public int noteType;
    public double duration;
    public int numOfNotesAppear;
    public float spectrum;
    public float timeNextNote;
}
