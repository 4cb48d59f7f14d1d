/*
 * Item adds display names, unlock pricing and a published flag to ItemBase, and Track adds audio
 * and MIDI sources.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Item: ItemBase
{
    public string name = "";
    public string nameSub = "";
    public int costToUnlock;
    public int unlockCost;
    public long unlockTemp;
    
    public UnlockType unlockType;
    public int published = 1;
}

[Serializable]
public class Track : Item
{
    public string urlAudio;
    public string urlMidi;
    public int midiType;
    public int endless;
    public string updateTime;
    public Track()
    {
      urlAudio = "";
      urlMidi = "";
      midiType = -1;
      // new DateTime() is year 1 at midnight, stored as culture-dependent text.
      updateTime = new DateTime().ToString();
    }

    /// <summary>
    /// The constructor leaves these lists null until they are assigned or deserialized.
    /// </summary>
    public List<string> urlAudios;
    public List<string> urlMidis;
}
