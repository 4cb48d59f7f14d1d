/*
 * Serializable record of one planned map piece. It holds the piece's kind, list and beat indices,
 * time, duration, player angle, camera and checkpoint values, small-note flags and a link to the
 * previous piece. The constructor sets neutral defaults but leaves preState null, and GetPreState
 * replaces a null link with an empty state on first use.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class MapState
{
    public MapKind mapKind;
    public int index;
    public int indexOnMidi;
    public float atTime;
    public float duration;
    public float point;

    public int cameraType;
    public int checkPoint;
    public bool isEnd;
    public bool inSortList;
    public bool startSortList;
    public bool endSortList;

    public MapState preState;

    public MapState()
    {
        this.mapKind = MapKind.NONE;
        this.index = 0;
        this.indexOnMidi = 0;
        this.atTime = 0f;
        this.duration = 0f;
        this.point = 0f;
        this.cameraType = 0;
        this.checkPoint = 0;
        this.isEnd = false;
        this.inSortList = false;
        this.startSortList = false;
        this.endSortList = false;
    }

    /// <summary>
    /// Copies every field from m; preState is copied as a reference, so both states share the same
    /// previous-state object.
    /// </summary>
    public void Init(MapState m)
    {
        this.mapKind = m.mapKind;
        this.index = m.index;
        this.indexOnMidi = m.indexOnMidi;
        this.atTime = m.atTime;
        this.duration = m.duration;
        this.point = m.point;
        this.cameraType = m.cameraType;
        this.checkPoint = m.checkPoint;
        this.isEnd = m.isEnd;
        this.preState = m.preState;
        this.inSortList = m.inSortList;
        this.startSortList = m.startSortList;
        this.endSortList = m.endSortList;
    }

    public MapState GetPreState()
    {
        if (preState == null)
        {
            preState = new MapState();
        }

        return preState;
    }
}
