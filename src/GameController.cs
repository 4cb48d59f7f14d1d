using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gameplay hub of a stage: takes the stage from GameManager at INIT, builds the level through the
/// player, the circles (maps) and the effects, then follows GameManager's status (play, pause,
/// resume, restart, reborn) and ends each run with GameManager.GameOver.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    [Header("Parts")]
    [SerializeField] private PlayerManager player;
    [SerializeField] private CircleManager circles;
    [SerializeField] private EffectController effects;
    [SerializeField] private SpriteManager sprites;

    [Header("Track")]
    [SerializeField] private float circleRadius = 3f;
    [SerializeField] private float playerRadius = 2.85f;
    [SerializeField] private float trapYOffset = 0.25f;
    [SerializeField] private float starYOffset = 0.6f;
    [SerializeField] private float lightBeginZ = 5f;
    [SerializeField] private int playerDirector = 1;

    public bool isGameComplete;

    private bool autoPlay;
    private bool levelBuilt;
    private bool showingFakeLight;
    private float runStartTime;
    private int rebornCheckpointIndex;
    private int rebornContinueIndex;

    public static GCState GCState { get; private set; }
    public static PlayerManager Player { get { return instance.player; } }
    public static CircleManager Circles { get { return instance.circles; } }
    public static EffectController Effects { get { return instance.effects; } }
    public static SpriteManager Sprites { get { return instance.sprites; } }
    /// <summary>Time of the last beat of the stage being played, in seconds.</summary>
    public static float TotalTime { get; private set; }
    public static int PlayerDirector { get { return instance.playerDirector; } }
    public static float CircleRadius { get { return instance.circleRadius; } }
    public static float PlayerRadius { get { return instance.playerRadius; } }
    public static float TrapYOffset { get { return instance.trapYOffset; } }
    public static float StarYOffset { get { return instance.starYOffset; } }
    public static float LightBeginZ { get { return instance.lightBeginZ; } }
    /// <summary>DOTween id of the level's tweens, killed when a run is set up again.</summary>
    public static readonly object TweenId = "GameController";

    void Awake()
    {
        instance = this;
        GCState = GCState.NONE;
        GameManager.OnGameStatusChanged += OnGameStatusChanged;
        GameManager.OnAutoChanged += OnAutoChanged;
    }

    void OnDestroy()
    {
        GameManager.OnGameStatusChanged -= OnGameStatusChanged;
        GameManager.OnAutoChanged -= OnAutoChanged;
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// A gap shorter than one full jump (twice the jump distance) makes a short-note run.
    /// </summary>
    public static bool IsSmallNote(float duration)
    {
        return duration < 2f * Player.jumpDistance / (60f * Player.currSpeed);
    }

    /// <summary>The perfect marker sits on the beat point, one jump distance before the spike.</summary>
    public static float GetPerfectXOffset()
    {
        return -Player.jumpDistance;
    }

    public static float GetPerfectYOffset()
    {
        return -CircleRadius + TrapYOffset;
    }

    /// <summary>
    /// Called when a checkpoint map is passed: a checkpoint reborn starts from it. True clears it.
    /// </summary>
    public static void CheckPointToReborn(bool clear)
    {
        instance.rebornCheckpointIndex = clear ? 0 : instance.LastPassedMap(m => m.checkPoint != 0, instance.rebornCheckpointIndex);
    }

    /// <summary>
    /// Called when a plain map is passed: a continue reborn starts from it. True clears it.
    /// </summary>
    public static void CheckPointToRebornImmediate(bool clear)
    {
        instance.rebornContinueIndex = clear ? 0 : instance.LastPassedMap(
            m => !m.inSortList && !m.endSortList && m.mapKind != MapKind.SPIKE_FAKE_NONE, instance.rebornContinueIndex);
    }

    /// <summary>
    /// Ends the run once: the player dies or finishes, the music stops and GameManager shows the
    /// result. A completed run earns the third star.
    /// </summary>
    public static void GameOver(bool isCompleted)
    {
        if (instance == null || GCState != GCState.START)
        {
            return;
        }
        instance.EndRun(isCompleted);
    }

    /// <summary>Taps (TouchPanelScript) make the player jump while a run is being played.</summary>
    public void TouchHandle()
    {
        GameStatus status = GameManager.GameStatus;
        if (GCState == GCState.START && (status == GameStatus.PLAY || status == GameStatus.RESUME))
        {
            player.TouchHandle();
        }
    }

    void OnAutoChanged(bool auto)
    {
        if (this == null || instance != this)
        {
            return;
        }
        autoPlay = auto;
        player.isAuto = auto;
    }

    void OnGameStatusChanged(GameStatus status)
    {
        // A controller of an unloaded scene may still be subscribed.
        if (this == null || instance != this)
        {
            return;
        }
        switch (status)
        {
            case GameStatus.INIT:
                InitGame();
                break;
            case GameStatus.PLAY:
                PlayRun();
                break;
            case GameStatus.PAUSE:
                if (GCState == GCState.START)
                {
                    GCState = GCState.PAUSE;
                    MusicController.Pause(true);
                }
                break;
            case GameStatus.RESUME:
                if (GCState == GCState.PAUSE)
                {
                    GCState = GCState.START;
                    MusicController.Pause(false);
                }
                break;
            case GameStatus.RESTART:
                rebornCheckpointIndex = 0;
                rebornContinueIndex = 0;
                SetUpRun(0, false);
                break;
            case GameStatus.REBORNCHECKPOINT:
                SetUpRun(rebornCheckpointIndex, true);
                break;
            case GameStatus.REBORNCONTINUE:
                SetUpRun(rebornContinueIndex, true);
                break;
            case GameStatus.IDLE:
                if (levelBuilt)
                {
                    GCState = GCState.NONE;
                    DOTween.Kill(TweenId);
                    circles.ResetMap(false);
                }
                break;
        }
    }

    /// <summary>
    /// Builds the level from GameManager's notes and sets START; on failure the status stays INIT
    /// and GameManager's load times out.
    /// </summary>
    void InitGame()
    {
        try
        {
            GCState = GCState.INIT;
            List<double> beats = GetBeats();
            if (beats.Count == 0)
            {
                Debug.LogError("[GameController] The stage has no notes to play.");
                return;
            }
            TotalTime = (float)beats[beats.Count - 1];
            GameStatistics.Reset();
            DOTween.Kill(TweenId);
            sprites.Load();
            // The map pools are made once; a later stage reuses them.
            if (levelBuilt)
            {
                circles.ResetMap(false);
            }
            else
            {
                circles.CreatePool();
            }
            // The player's speed comes first: the maps are placed by it.
            player.InitGame(TotalTime);
            player.isAuto = autoPlay;
            effects.CreatePool();
            circles.InitGame(beats);
            levelBuilt = true;
            rebornCheckpointIndex = 0;
            rebornContinueIndex = 0;
            SetUpRun(0, false);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return;
        }
        GameManager.GameStatus = GameStatus.START;
    }

    /// <summary>
    /// Beat times of the notes, sorted, from gameBeginTime on, at least the stage's min delta
    /// (gameMinDeltaMax ms at the first stage down to gameMinDeltaMin ms) apart.
    /// </summary>
    List<double> GetBeats()
    {
        GameConfig config = GameManager.gameConfig;
        float minDelta = GameLevelHelper.GetSpeedByIndex(GameManager.curStage.index, config.gameMinDeltaMax, config.gameMinDeltaMin) / 1000f;
        List<double> beats = new List<double>();
        if (GameManager.notes == null)
        {
            return beats;
        }
        foreach (float atTime in GameManager.notes.Select(n => n.atTime).OrderBy(t => t))
        {
            if (atTime >= config.gameBeginTime && (beats.Count == 0 || atTime - beats[beats.Count - 1] >= minDelta))
            {
                beats.Add(atTime);
            }
        }
        return beats;
    }

    /// <summary>
    /// Puts the player on map standIndex (0: the start) heading for the next map, spawns the maps
    /// from there and waits for PLAY. A reborn shows the light from where the player died.
    /// </summary>
    void SetUpRun(int standIndex, bool reborn)
    {
        if (!levelBuilt)
        {
            return;
        }
        List<MapState> maps = circles.spawnMapDatas;
        standIndex = Mathf.Max(0, Mathf.Min(standIndex, maps.Count - 2));
        int nextIndex = standIndex > 0 ? standIndex + 1 : 0;

        GCState = GCState.INIT;
        DOTween.Kill(TweenId);
        circles.ResetMap(false);
        showingFakeLight = reborn;
        if (reborn)
        {
            effects.ShowFakeLight(player.currRotation, nextIndex);
        }
        player.RestartGame(standIndex);
        player.StartGame(nextIndex);
        isGameComplete = false;
        circles.StartGame(nextIndex);
        runStartTime = standIndex > 0 ? maps[standIndex].atTime : 0f;
    }

    /// <summary>Starts the run that was set up, with the music from the run's start time.</summary>
    void PlayRun()
    {
        if (GCState != GCState.INIT || !levelBuilt)
        {
            return;
        }
        if (showingFakeLight)
        {
            showingFakeLight = false;
            effects.HideFakeLight();
        }
        GCState = GCState.START;
        MusicController.Play(runStartTime);
    }

    void EndRun(bool isCompleted)
    {
        GCState = GCState.END;
        isGameComplete = isCompleted;
        player.Die(isCompleted);
        MusicController.Stop(null, !isCompleted);

        List<MapState> maps = circles.spawnMapDatas;
        float timePlay = player.timePlay;
        string obstacle = "";
        if (isCompleted)
        {
            GameManager.SetCheckpoint(2);
            // The end of progress, as CircleManager gives it to GameStatistics.
            timePlay = maps[maps.Count - 1].atTime + player.currSpeed;
        }
        else
        {
            obstacle = player.nextState.mapKind.ToString();
        }
        // Fake maps are never jumped, so they are not actions of the run.
        int totalAction = maps.Count(m => m.mapKind != MapKind.SPIKE_FAKE_NONE && m.mapKind != MapKind.SPIKE_FAKE_ACTION);
        GameManager.GameOver(timePlay, player.mapIndex, totalAction, obstacle);
    }

    /// <summary>
    /// The last map after current whose spike the player has passed and that matches, else current.
    /// </summary>
    int LastPassedMap(System.Func<MapState, bool> match, int current)
    {
        List<MapState> maps = circles.spawnMapDatas;
        float passed = player.currRotation - player.jumpDistance;
        int found = current;
        for (int i = current + 1; i < maps.Count && maps[i].point <= passed; i++)
        {
            if (match(maps[i]))
            {
                found = i;
            }
        }
        return found;
    }
}
