/*
 * Turns a list of beat times into an ordered list of MapState entries, then spawns pooled map
 * objects from it as the player turns toward them. InitGame asks GameLevelHelper which beats may
 * carry each trap kind, fills gaps between beats with evenly spaced fake pieces, marks two
 * checkpoints, reports progress to GameManager and starts the spawn coroutine. That coroutine and
 * StartGame call SpawnMap, which moves currSpawnIndex through the list one entry per call. Spawned
 * objects are tracked in allMaps, which StartGame, ResetMap and Die act on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CircleManager : MonoBehaviour
{
    public static CircleManager instance;

    public MapScript mapNormalPrefab, mapFakePrefab, mapRunPrefab, mapFallPrefab;
    [SerializeField] private float fakeRotate = 90f;
    /// <summary>
    /// Read once when DoSpawnMap starts, so a later change only applies after the coroutine is
    /// restarted.
    /// </summary>
    public float timeToSpawn = 1f; /// second

    /// <summary>
    /// These index the checkpoint entries in spawnMapDatas, and 0 means none chosen. InitGame only
    /// picks one while its field is 0, and StartGame sets both back to 0.
    /// </summary>
    [SerializeField] private int checkPoint1;
    [SerializeField] private int checkPoint2;

    public List<MapState> spawnMapDatas;
    /// <summary>
    /// Spawned maps are keyed by MapState.atTime, and Dictionary.Add throws if two spawned entries
    /// share a time.
    /// </summary>
    Dictionary<float, MapScript> allMaps;

    /// <summary>
    /// Index of the last spawned entry; -1 means none, so the next SpawnMap looks at entry 0.
    /// </summary>
    [SerializeField] private int currSpawnIndex;
    private Coroutine spawnMapCoroutine = null;

    void Awake()
    {
        instance = this;
        spawnMapDatas = new List<MapState>();
        allMaps = new Dictionary<float, MapScript>();
    }

    /// <summary>
    /// For each kind in trapLevel at or below index stageLevel, walking down from the highest
    /// index, this collects the beat times where that trap may appear. Run-right and fall-down
    /// results are appended to excludeValids, which every later GetRunValid call receives.
    /// SPIKE_NORMAL gets an empty list. Dictionary.Add throws if trapLevel lists a kind twice.
    /// </summary>
    private Dictionary<MapKind, List<double>> InitTrapValid(int[] trapLevel, int stageLevel, int index,
        List<double> beats)
    {
        Dictionary<MapKind, List<double>> checkValids = new Dictionary<MapKind, List<double>>();
        List<double> excludeValids = new List<double>();
        for (var i = stageLevel; i >= 0; i--)
        {
            // InitGame passes trapLevel.Length as stageLevel, so the first pass is skipped here
            // and all five entries are used.
            if (i < trapLevel.Length)
            {
                var mapKind = (MapKind) trapLevel[i];
                switch (mapKind)
                {
                    case MapKind.SPIKE_NORMAL:
                        checkValids.Add(mapKind, new List<double>());
                        break;
                    case MapKind.SPIKE_RUN_LEFT:
                        var valid1 = GameLevelHelper.GetRunValid(index, beats, excludeValids, mapKind); //level 1;
                        checkValids.Add(mapKind, valid1);
                        break;
                    case MapKind.SPIKE_RUN_RIGHT:
                        var valid2 = GameLevelHelper.GetRunValid(index, beats, excludeValids, mapKind); //level 2;
                        excludeValids = excludeValids.Concat(valid2).ToList();
                        checkValids.Add(mapKind, valid2);
                        break;
                    case MapKind.SPIKE_FALL_DOWN:
                        var valid3 = GameLevelHelper.GetFallValid(index, beats); //level 3;
                        excludeValids = excludeValids.Concat(valid3).ToList();
                        checkValids.Add(mapKind, valid3);
                        break;

                    case MapKind.SPIKE_FAKE_ACTION:
                        var valid4 =
                            GameLevelHelper.GetFakeJumpValid(index, beats, fakeRotate); //level 4;
                        checkValids.Add(mapKind, valid4);
                        break;
                }
            }
        }

        return checkValids;
    }

    /// <summary>
    /// Resets spawning to entry 0 and pre-creates pooled instances of each map prefab with these
    /// counts.
    /// </summary>
    public void CreatePool()
    {
        //Create Pool Item:
        currSpawnIndex = -1;
        allMaps.Clear();
        mapNormalPrefab.CreatePool(15);
        mapFakePrefab.CreatePool(25);
        mapRunPrefab.CreatePool(10);
        mapFallPrefab.CreatePool(10);
    }

    /// <summary>
    /// The beats are read as ascending times, since gaps, fake counts and the last entry come from
    /// neighbouring beats. An empty list fails when maxAtTime reads the last entry.
    /// </summary>
    public void InitGame(List<double> beats)
    {
        fakeRotate = GameLevelHelper.GetSpeedByIndex(GameManager.curStage.index, 90f, 45f);
        int index = 0;
       
        int level = GameManager.curStage.index;
        spawnMapDatas.Clear();
        int[] trapLevel = new int[] {0, 1, 2, 3, 4};
        
        // fakeStepTime is the time the ball needs to turn fakeRotate degrees; at speed 2 and 90
        // degrees that is 90 / 120 = 0.75 s.
        float fakeStepTime = fakeRotate / (GameController.Player.currSpeed * 60f);
        int cameraType = 0;
        float lastTime = 0f;
        MapState preState = new MapState();
        List<double> cameraValids = GameLevelHelper.GetCameraValid(level, beats);

        Dictionary<MapKind, List<double>> checkValids = InitTrapValid(trapLevel,
            trapLevel.Length, level, beats);
        // A fake piece is marked SPIKE_FAKE_ACTION only within 0.1 s of one of these times;
        // without that kind, all fakes become SPIKE_FAKE_NONE.
        List<double> fakeRotateValids = checkValids.ContainsKey(MapKind.SPIKE_FAKE_ACTION)
            ? checkValids[MapKind.SPIKE_FAKE_ACTION]
            : new List<double>();

        #region validate camera Rotate		

        for (int i = 0; i < beats.Count; i++)
        {
            /// create a spike map
            var atTime = (float) beats[i];
            // Time until the next beat; the last beat gets a fixed 1 second.
            float dur = (i < beats.Count - 1 ? (float) beats[i + 1] : (float) beats[i] + 1f) - atTime;
            bool inSortList = GameController.IsSmallNote(dur);
            // The angle the player reaches at this beat at currSpeed × 60 degrees per second, e.g.
            // speed 2 and a beat at 3 s give 360.
            var pointMap = GameController.Player.currSpeed * 60f * atTime;

            // Before the first entry this is an empty state at time 0 and angle 0.
            var lastState = spawnMapDatas.LastOrDefault() ?? new MapState();

            if (cameraValids.Contains(beats[i]) && cameraType != 1)
            {
                if ((atTime - lastTime) >= 5f)
                {
                    cameraType = 1;
                    lastTime = atTime;
                }
            }
            else
            {
                if ((atTime - lastTime) >= 10f) /// 10 let unused
                {
                    cameraType = 2;
                    lastTime = atTime;
                }
            }

            // Fakes fill the gap since the last entry in whole steps and keep the last fake more
            // than half a step before this beat. With a 0.75 s step, a 2.0 s gap gives 2.67; the
            // fraction is above 0.5, so there are 2 fakes. A 1.6 s gap gives 2.13, so there is 1
            // fake.
            float fakeCount = (atTime - lastState.atTime) / fakeStepTime;
            fakeCount = ((fakeCount - Mathf.FloorToInt(fakeCount)) > 0.5f) ? Mathf.FloorToInt(fakeCount) : Mathf.FloorToInt(fakeCount) - 1;
            // On the first beat the fake one step after time 0 is skipped, so fakes start two
            // steps in.
            for (int j = (i == 0 ? 1 : 0); j < fakeCount; j++)
            {
                // Fakes are spaced fakeRotate degrees apart from the last entry's angle, and each
                // one's preState holds only the angle one step back. lastState does not change
                // inside this loop, so every offset counts from the same base.
                var fakeAtTime = (lastState.atTime + fakeStepTime * (j + 1));
                bool fakeValid = fakeRotateValids.Any(at => Mathf.Abs((float) at - fakeAtTime) < 0.1f);
                var fakeMapState = new MapState()
                {
                    mapKind = fakeValid ? MapKind.SPIKE_FAKE_ACTION : MapKind.SPIKE_FAKE_NONE,
                    atTime = fakeAtTime,
                    duration = dur,
                    cameraType = 0,
                    indexOnMidi = i,
                    index = index,
                    isEnd = false,
                    point = lastState.point + fakeRotate * (j + 1),
                    preState = new MapState() {point = lastState.point + fakeRotate * j}
                };
                spawnMapDatas.Add(fakeMapState);
                // preState tracks a copy of the newest entry, so the beat built below links to the
                // last fake when fakes were added.
                preState = new MapState();
                preState.Init(fakeMapState);
                index++;
            }

            MapState mapState = null;
            bool spawned = false;
            // Higher trapLevel positions are tried first, and the first kind with a valid time
            // within 0.1 s of this beat wins. SPIKE_NORMAL has an empty list here, so it never
            // matches and falls through to the plain case.
            for (int j = trapLevel.Length - 1; j >= 0; j--)
            {
                var kind = (MapKind) trapLevel[j];
                if (kind != MapKind.SPIKE_FAKE_ACTION && kind != MapKind.SPIKE_FAKE_NONE &&
                    checkValids.ContainsKey(kind))
                {
                    if (checkValids[kind].Any(at => Mathf.Abs((float) at - atTime) < 0.1f))
                    {
                        spawned = true;
                        mapState = new MapState()
                        {
                            mapKind = kind,
                            atTime = atTime,
                            duration = dur,
                            index = index,
                            indexOnMidi = i,
                            isEnd = i == beats.Count - 1,
                            point = pointMap,
                            preState = preState,
                        };
                        preState = new MapState();
                        preState.Init(mapState);
                        spawnMapDatas.Add(mapState);
                        break;
                    }
                }
            }

            // Small-note runs: if the previous entry is not small and this one is, startSortList
            // is set, and the opposite change sets endSortList. An entry that follows fakes sees a
            // fake preState whose inSortList is false.
            if (!spawned)
            {
                mapState = new MapState()
                {
                    mapKind = MapKind.SPIKE_NORMAL,
                    atTime = atTime,
                    duration = dur,
                    cameraType = 0,
                    index = index,
                    indexOnMidi = i,
                    isEnd = i == beats.Count - 1,
                    point = pointMap,
                    preState = preState,
                    inSortList = inSortList,
                    startSortList = inSortList && preState.inSortList == false,
                    endSortList = inSortList == false && preState.inSortList == true
                };
                preState = new MapState();
                preState.Init(mapState);
                spawnMapDatas.Add(mapState);
            }

            // index rises once per appended entry, fake or not, so each MapState.index equals its
            // position in spawnMapDatas.
            index++;
        }

        // The total length used for progress is the last entry's time plus currSpeed.
        var maxAtTime = spawnMapDatas[spawnMapDatas.Count - 1].atTime +
                        GameController.Player.currSpeed;
        // Checkpoints go on the first entry at or past 30% and 60% of maxAtTime that is neither a
        // fake nor inside or ending a small-note run; with maxAtTime 100 that means the first such
        // entries from 30 and from 60. If none qualifies, the field stays 0 and entry 0's time is
        // reported below.
        for (int i = 0; i < spawnMapDatas.Count; i++)
        {
            var mapState = spawnMapDatas[i];
            if (mapState.atTime >= maxAtTime * 0.3f && checkPoint1 == 0 && mapState.inSortList == false &&
                mapState.endSortList == false &&
                mapState.mapKind != MapKind.SPIKE_FAKE_ACTION && mapState.mapKind != MapKind.SPIKE_FAKE_NONE)
            {
                checkPoint1 = i;
                spawnMapDatas[i].checkPoint = 1;
            }

            if (mapState.atTime >= maxAtTime * 0.6f && checkPoint2 == 0 && mapState.inSortList == false &&
                mapState.endSortList == false &&
                mapState.mapKind != MapKind.SPIKE_FAKE_ACTION && mapState.mapKind != MapKind.SPIKE_FAKE_NONE)
            {
                checkPoint2 = i;
                spawnMapDatas[i].checkPoint = 2;
            }
        }

        // These are fractions of the total, e.g. checkpoint times 31 and 62 of 100 give 0.31 and
        // 0.62.
        GameManager.SetProcess(maxAtTime, spawnMapDatas[checkPoint1].atTime / maxAtTime,
            spawnMapDatas[checkPoint2].atTime / maxAtTime, 1f);

        if (UILog.isDebugMode)
        {
            UILog.Log("Player Speed: " + GameController.Player.currSpeed);
            UILog.Log("spike normal count: " +
                      spawnMapDatas.Count(x => x.mapKind == MapKind.SPIKE_NORMAL));
            UILog.Log("spike run left count: " +
                      spawnMapDatas.Count(x => x.mapKind == MapKind.SPIKE_RUN_LEFT));
            UILog.Log("spike run right count: " +
                      spawnMapDatas.Count(x => x.mapKind == MapKind.SPIKE_RUN_RIGHT));
            UILog.Log("spike run fall count: " +
                      spawnMapDatas.Count(x => x.mapKind == MapKind.SPIKE_FALL_DOWN));
            UILog.Log("spike fake count: " +
                      spawnMapDatas.Count(x => x.mapKind == MapKind.SPIKE_FAKE_ACTION));
        }

        // Starts the spawn loop only if it is not already running.
        EnableSpawnCoroutine();

        #endregion
    }

    /// <summary>
    /// Restarts spawning from spawnIndexAtReborn, or from entry 0 once the game is complete, and
    /// spawns one entry at once. allMaps is cleared without recycling, so maps already spawned are
    /// no longer reached by Die.
    /// </summary>
    public void StartGame(int spawnIndexAtReborn)
    {
        allMaps.Clear();
        if (GameController.instance.isGameComplete == false)
            currSpawnIndex = spawnIndexAtReborn - 1;
        else
            currSpawnIndex = -1;
        checkPoint1 = 0;
        checkPoint2 = 0;
        SpawnMap();
    }

    /// <summary>
    /// Keeps at most one spawn coroutine: a start is skipped while a handle is stored, and a stop
    /// clears the handle so a later call can start a new one.
    /// </summary>
    public void EnableSpawnCoroutine(bool isStop = false)
    {
        if (isStop)
        {
            if (spawnMapCoroutine != null)
            {
                StopCoroutine(spawnMapCoroutine);
                spawnMapCoroutine = null;
            }
        }
        else
        {
            if (spawnMapCoroutine == null)
            {
                spawnMapCoroutine = StartCoroutine(DoSpawnMap());
            }
        }
    }


    /// <summary>
    /// Recycles every spawned map of the four prefabs and restarts spawning at entry 0. With
    /// isClear, the named pools are also removed and the spawn coroutine is stopped.
    /// </summary>
    public void ResetMap(bool isClear)
    {
        currSpawnIndex = -1;

        allMaps.Clear();
        mapNormalPrefab.RecycleAll();
        mapFakePrefab.RecycleAll();
        mapRunPrefab.RecycleAll();
        mapFallPrefab.RecycleAll();
        if (isClear)
        {
            ObjectPool.RemovePooledByName("map normal");
            ObjectPool.RemovePooledByName("map fake");
            ObjectPool.RemovePooledByName("map run");
            ObjectPool.RemovePooledByName("map fall");
            EnableSpawnCoroutine(isStop: true);
        }
    }


    /// <summary>
    /// While GameController is in START this spawns at most one entry every timeToSpawn seconds; in
    /// any other state it polls every 0.1 s. Both waits are created once and reused.
    /// </summary>
    IEnumerator DoSpawnMap()
    {
        var wait0dot1 = new WaitForSeconds(0.1f);
        var waitTimeToSpawn = new WaitForSeconds(timeToSpawn);
        while (true)
        {
            if (GameController.GCState == GCState.START)
            {
                SpawnMap();
                yield return waitTimeToSpawn;
            }
            else
            {
                yield return wait0dot1;
            }
        }
    }

    /// <summary>
    /// Looks only at the next entry and spawns it once its angle is less than 180 degrees ahead of
    /// the player's rotation, e.g. rotation 300 allows points below 480. Otherwise nothing changes
    /// and a later call retries. A kind outside the four groups, such as NONE, spawns nothing but
    /// is still stepped over.
    /// </summary>
    private void SpawnMap()
    {
        int currSpawnIndexNew = currSpawnIndex + 1;
        if (currSpawnIndexNew >= spawnMapDatas.Count) return;
        var mapState = spawnMapDatas[currSpawnIndexNew];
        if (mapState.point - GameController.Player.currRotation < 180f)
        {
            if (mapState.mapKind == MapKind.SPIKE_NORMAL)
            {
                var map = mapNormalPrefab.Spawn(transform);
                map.Run(mapState, 6f);
                allMaps.Add(mapState.atTime, map);
            }
            else if (mapState.mapKind == MapKind.SPIKE_FAKE_NONE || mapState.mapKind == MapKind.SPIKE_FAKE_ACTION)
            {
                var map = mapFakePrefab.Spawn(transform);
                map.Run(mapState, 6f);
                allMaps.Add(mapState.atTime, map);
            }
            else if (mapState.mapKind == MapKind.SPIKE_RUN_LEFT || mapState.mapKind == MapKind.SPIKE_RUN_RIGHT)
            {
                var map = mapRunPrefab.Spawn(transform);
                map.Run(mapState, 6f);
                allMaps.Add(mapState.atTime, map);
            }
            else if (mapState.mapKind == MapKind.SPIKE_FALL_DOWN)
            {
                var map = mapFallPrefab.Spawn(transform);
                map.Run(mapState, 6f);

                allMaps.Add(mapState.atTime, map);
            }

            currSpawnIndex = currSpawnIndexNew;
        }
    }


    /// <summary>
    /// Makes every map still tracked in allMaps disappear.
    /// </summary>
    public void Die()
    {
        foreach (var key in allMaps.Keys)
        {
            allMaps[key].Disappear(true);
        }
    }
}
