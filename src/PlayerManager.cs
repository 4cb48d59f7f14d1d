/*
 * Moves the player around the circle in time with the map list and handles jumps, hits and
 * scoring. During play MovementUpdate spins the transform and interpolates currRotation between
 * the current and next map states. It advances through spawnMapDatas when each timing window
 * passes. JumpingUpdate moves the character layer along a jump arc. AutoUpdate advances the run
 * clock, presses in auto mode and narrows the touch window. TouchHandle filters presses and calls
 * Jump, which sizes the jump from the timing error and queues hits that a coroutine turns into
 * score.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;

public class PlayerManager : MonoBehaviour
{
    [Header("JUMP")]
    public float jumpDistance = 15f;
    public float jumpHeight = 0.5f;
    public float currRotation = 0f;
    public int jumpCountMax = 2;
    
    public bool isAuto;
    public bool isDebugTime;
    public int mapIndex;
    public float currSpeed { get { return speed; } }
    public float timePlay { get { return autoElapsed; } }
    public CharacterManager character;

    private BoxCollider2D deadCollider;
    public Transform characterLayer;
    private JumpData jumpData;
    private float jumpTime;
    private float jumpElapsed;
    private float yAtJump;
    /// <summary>
    /// Jumps are counted per map and reset when movement advances, so there are at most
    /// jumpCountMax jumps per map.
    /// </summary>
    private float jumpCount;
    private Vector3 currPosition;
    private Vector2 currPhysicOffset;

    [Header("SPEED")]
    private float speed = 1f;
    /// <summary>
    /// The timing window in seconds for an on-time press. It narrows from touchRangeBegin toward
    /// the configured minimum as play goes on.
    /// </summary>
    private float touchRange = 0.12f;
    private float touchRangeBegin = 0.12f;

    [Header("MOVE")]
    public float moveTotalTime;
    public float moveElapsed;
    public float offsetTouchDistance;
    private float totalGameTime;
    /// <summary>
    /// A press is accepted only within this many seconds before the segment ends, and the value
    /// grows with the map index.
    /// </summary>
    private float timeValidToTouch = 0.5f;

    public PlayerState state;
    [SerializeField] private MapState currState;
    [SerializeField] public MapState nextState;
    private bool isComplete;
    private float autoElapsed;
    private bool delayAuto;
    /// <summary>
    /// Set by an off-time jump; it makes "Dead" colliders fatal even in mid-air.
    /// </summary>
    private bool isDangerous;

    /// <summary>
    /// 1 marks a perfect hit and 0 a normal hit; DoPerfectAction drains the queue.
    /// </summary>
    private Queue<int> perfectQueue;
    private Coroutine perfectActionCoroutine;

    void Awake()
    {
        state = PlayerState.RUN;
        deadCollider = GetComponent<BoxCollider2D>();
        perfectQueue = new Queue<int>();
    }

    void Update()
    {
        if (GameController.GCState != GCState.START)
        {
            return;
        }

        if (state != PlayerState.DIE)
        {
            if (state == PlayerState.JUMP)
            {
                JumpingUpdate();
            }

            MovementUpdate();
            AutoUpdate();
        }
    }

    void LateUpdate()
    {
        if (GameController.GCState != GCState.START)
        {
            return;
        }

        if (state != PlayerState.DIE)
        {
            if (state == PlayerState.JUMP)
            {
                PhysicOffsetUpdate();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isComplete)
        {
            if (collision.CompareTag("Dead on Air"))
            {
                GameController.GameOver(false);
            }
            else if (collision.CompareTag("Dead"))
            {
                // "Dead on Air" kills in any state, while "Dead" kills only while running or
                // during a dangerous jump.
                if (state == PlayerState.RUN || isDangerous)
                {
                    GameController.GameOver(false);
                }
            }
        }
    }

    void JumpingUpdate()
    {
        jumpElapsed += Time.smoothDeltaTime;

        // The velocity is v = v0 + g·t, and the height gain is the mean of v0 and v times t,
        // signed by PlayerDirector. Example: v0 4, g -16 and t 0.25 give v 0 and a gain of 0.5.
        float gV = jumpData.initialVelocity + (jumpData.gravity * jumpElapsed);
        currPosition.y = yAtJump + (jumpData.initialVelocity + gV) * jumpElapsed * 0.5f * GameController.PlayerDirector;

        // Landing happens when the height crosses zero on the direction's side; the layer is
        // clamped to 0 and the player runs again.
        if (currPosition.y * GameController.PlayerDirector <= 0)
        {
            currPosition.y = 0;
            yAtJump = 0;
            state = PlayerState.RUN;
        }

        characterLayer.localPosition = currPosition;
    }

    void MovementUpdate()
    {
        // The segment time is recomputed each frame because both states change at every map
        // transition.
        moveTotalTime = nextState.atTime - currState.atTime;

        if (isComplete)
        {
            // The spin is 60 degrees per second per unit of speed, or 90 after completion.
            transform.Rotate((currSpeed * 90) * Vector3.forward * Time.smoothDeltaTime);
        }
        else
        {
            transform.Rotate((currSpeed * 60) * Vector3.forward * Time.smoothDeltaTime);
        }

        // The interpolation runs for the segment time plus touchRange and aims offsetTouchDistance
        // past the next point. Example: states at 0 s/0° and 1 s/60°, touchRange 0.12 and speed 1
        // move currRotation toward 67.2 over 1.12 s.
        float timeTouch = moveTotalTime + touchRange;

        if (moveTotalTime > 0)
        {
            currRotation = Mathf.Lerp(currState.point, nextState.point + offsetTouchDistance, moveElapsed / timeTouch);

            moveElapsed += Time.smoothDeltaTime;

            if (moveElapsed > timeTouch)
            {
                // Only the segment time is subtracted, so the next segment begins touchRange in.
                // For example, 1.13 with a 1 s segment becomes 0.13.
                moveElapsed -= moveTotalTime;

                // The rotation snaps to the exact point to drop the overshoot.
                currRotation = nextState.point;
                currState.Init(nextState);
                InitNextState();

                // This allows the next auto press and a fresh jump count.
                delayAuto = false;
                jumpCount = 0;
            }
        }
    }

    void PhysicOffsetUpdate()
    {
        Vector2 newPhysicOffset = characterLayer.localPosition + character.GetPosition();

        if (currPhysicOffset != newPhysicOffset)
        {
            currPhysicOffset = newPhysicOffset;
            deadCollider.offset = currPhysicOffset;
        }
    }

    void AutoUpdate()
    {
        // autoElapsed is the run's clock. Auto mode presses once when the clock passes the next
        // map's time, and delayAuto blocks repeats until the segment changes.
        autoElapsed += Time.smoothDeltaTime;

        if (isAuto && autoElapsed - nextState.atTime > 0 && !delayAuto)
        {
            delayAuto = true;
            TouchHandle();
        }

        if (totalGameTime > 0)
        {
            // touchRange moves linearly from touchRangeBegin to gameAutoCorrectMin over the total
            // game time. Mathf.Lerp clamps, so it then stays at the minimum.
            touchRange = Mathf.Lerp(touchRangeBegin, GameData.gameConfig.gameAutoCorrectMin, autoElapsed / totalGameTime);
            // 60 × speed is degrees per second, so this is the distance covered in touchRange
            // seconds.
            offsetTouchDistance = 60 * currSpeed * touchRange;
        }
    }

    void InitNextState()
    {
        mapIndex++;

        // Past the last map, a fake-none state half a turn ahead is built and the finish sequence
        // starts. Its duration is the time 180 degrees takes, so speed 1 gives 3 s.
        if (mapIndex >= GameController.Circles.spawnMapDatas.Count)
        {
            if (!isComplete)
            {
                nextState = new MapState();
                nextState.mapKind = MapKind.SPIKE_FAKE_NONE;
                nextState.duration = 180 / (60 * currSpeed);
                nextState.atTime = currState.atTime + nextState.duration;
                nextState.point = currState.point + 180;

                Complete();
            }
        }
        else
        {
            nextState = GameController.Circles.spawnMapDatas[mapIndex];

            // A zero duration on the current state is filled with the next map's time.
            if (currState.duration == 0)
            {
                currState.duration = nextState.atTime;
            }

            if (mapIndex < 100)
            {
                // Each step below index 100 adds floor(index / 10) × 0.1 and accumulates: nothing
                // for the first ten maps, then 0.1 per step at index 10 to 19, 0.2 at index 20 to
                // 29, and so on.
                timeValidToTouch += Mathf.FloorToInt(mapIndex / 10) * 0.1f;
            }
        }
    }

    void Jump()
    {
        if (jumpCount >= jumpCountMax)
        {
            Debug.Log("You jump too much...");
            return;
        }

        jumpCount++;
        // The result is the time left until the next map: positive for an early press and negative
        // for a late one.
        float offsetTime = nextState.atTime - currState.atTime - moveElapsed;
        float timeToLanding = 0;

        CheckPerfectByPoint(offsetTime);

        // For an on-time press the jump length in degrees depends on the next map's kind;
        // offsetDistance converts the timing error at 60 × speed degrees per second.
        if (Mathf.Abs(offsetTime) < touchRange)
        {
            float offsetDistance = offsetTime * currSpeed * 60;
            float offsetScale = 0;

            if (nextState.inSortList)
            {
                // In a sorted list the length is half the next map's duration in degrees plus
                // jumpDistance. A late error shortens it by at most 1 degree, and timeToLanding
                // 0.2 goes to the jump calculation.
                offsetScale = Mathf.Max(offsetDistance, -1f) + currSpeed * 30 * nextState.duration + jumpDistance;
                timeToLanding = 0.2f;
            }
            else if (nextState.endSortList)
            {
                // At the end of a sorted list, the duration term is capped at twice jumpDistance
                // and half jumpDistance is added.
                offsetScale = Mathf.Max(offsetDistance, -1f) + Mathf.Min(currSpeed * 30 * nextState.duration, jumpDistance * 2) + jumpDistance * 0.5f;
            }
            else
            {
                // Example: jumpDistance 15 and a press 0.05 s early at speed 1 give 15 + 3 + 15 =
                // 33 degrees and a jumpTime of 0.55 s.
                offsetScale = jumpDistance + offsetDistance + jumpDistance;
            }

            jumpTime = offsetScale / (currSpeed * 60);
            isDangerous = false;
        }
        else
        {
            // An off-time press gets a fixed length of twice jumpDistance plus offsetTouchDistance
            // and is marked dangerous.
            jumpTime = ((jumpDistance * 2) + offsetTouchDistance) / (currSpeed * 60);
            isDangerous = true;
        }

        // Auto mode never makes a dangerous jump.
        isDangerous = isDangerous && !isAuto;
        // A jump from mid-air starts at the current height clamped to ±0.25, and the rise is
        // reduced by that height.
        yAtJump = Mathf.Clamp(currPosition.y, -0.25f, 0.25f);
        state = PlayerState.JUMP;
        jumpElapsed = 0;
        jumpData = PhysicsHelper.CalculateJumpData(jumpHeight - yAtJump, timeToLanding, jumpTime);
        // Sorted-list maps spin the character one step; others spin it two.
        character.Jump(jumpTime, nextState.inSortList ? 1 : 2);
    }

    void CheckPerfectByPoint(float offsetTime)
    {
        if (nextState.mapKind != MapKind.SPIKE_FAKE_NONE
            && nextState.mapKind != MapKind.SPIKE_FAKE_ACTION)
        {
            // Half the range or less counts as perfect, which includes any late press because
            // offsetTime is then negative. Up to the full range, or any press in a sorted list,
            // counts as normal. Otherwise nothing is queued, and fake maps never queue anything.
            if (offsetTime <= touchRange * 0.5f)
            {
                perfectQueue.Enqueue(1);
            }
            else if(offsetTime <= touchRange || nextState.inSortList)
            {
                perfectQueue.Enqueue(0);
            }
        }
    }

    public void Complete()
    {
        isComplete = true;

        // After 0.25 s the player shrinks to nothing over 1.5 s and then ends the game as a win,
        // while the display grows and spins three turns.
        transform.DOScale(0, 1.5f)
            .SetDelay(.25f)
            .SetEase(Ease.InQuart)
            .OnComplete(delegate {
                GameController.GameOver(true);
            });

        character.characterDisplayer.transform.DOScale(3f, .5f).SetDelay(1);
        character.characterDisplayer.transform.DOLocalRotate(-1080f * Vector3.forward, 1.5f, RotateMode.FastBeyond360);
    }

    public void InitGame(float totalTime)
    {
        speed = GameLevelHelper.GetSpeedByIndex
            (GameManager.curStage.index, GameManager.gameConfig.gameSpeedMin, GameManager.gameConfig.gameSpeedMax);

        // The window range is passed in max, min order, the reverse of the speed range.
        touchRangeBegin = GameLevelHelper.GetSpeedByIndex
            (GameManager.curStage.index, GameManager.gameConfig.gameAutoCorrectMax, GameManager.gameConfig.gameAutoCorrectMin);

        touchRange = touchRangeBegin;

        offsetTouchDistance = 60 * currSpeed * touchRange;

        totalGameTime = GameController.TotalTime;

        // Passing false starts the scoring coroutine if it is not already running.
        EnablePerfectCoroutine(false);
    }

    public void StartGame(int mapIndexAtReborn)
    {
        state = PlayerState.RUN;
        autoElapsed = 0;
        delayAuto = false;
        moveElapsed = 0;
        isDangerous = false;
        jumpCount = 0f;
        timeValidToTouch = .5f;
        perfectQueue.Clear();

        mapIndex = mapIndexAtReborn;
        nextState = new MapState();

        // On a reborn at a later map, the clock resumes at currState's time, which RestartGame
        // sets.
        if (mapIndex > 0 && !isComplete)
        {
            nextState.Init(GameController.Circles.spawnMapDatas[mapIndex]);

            autoElapsed = currState.atTime;
            isDangerous = false;
        }
        else
        {
            nextState.Init(GameController.Circles.spawnMapDatas[0]);
        }

        // This is cleared after the check above, so a completed run starts again from map 0.
        isComplete = false;

        currPosition.y = 0;
        characterLayer.SetLocalY(0f);

        character.Reset(true);
        // Syncs the hit collider to the reset pose.
        PhysicOffsetUpdate();
    }

    public void RestartGame(int playerStartIndex)
    {
        state = PlayerState.RUN;
        currState = new MapState();

        // Starting at a later map puts the player at that map's point; otherwise the player starts
        // at 0 with an empty state.
        if (!isComplete && GameController.Circles.spawnMapDatas.Count > 0 && playerStartIndex > 0)
        {
            currState.Init(GameController.Circles.spawnMapDatas[playerStartIndex]);
            currRotation = currState.point;
        }
        else
        {
            currRotation = 0f;
        }

        transform.SetScale(1f);
        transform.SetRotation2D(currRotation, Space.World);

        currPosition.y = 0;
        characterLayer.SetLocalY(0f);

        character.Reset(false);
        PhysicOffsetUpdate();

        // -1 stops the scoring coroutine.
        if (playerStartIndex == -1)
        {
            EnablePerfectCoroutine(true);
        }
    }

    public void TouchHandle()
    {
        if (GameController.GCState == GCState.START && !isComplete)
        {
            if (nextState.mapKind != MapKind.SPIKE_FAKE_ACTION || !isAuto)
            {
                // Presses are ignored on fake-none maps and until less than timeValidToTouch
                // remains in the segment. Auto mode also skips fake-action maps.
                if (nextState.mapKind != MapKind.SPIKE_FAKE_NONE 
                    && (moveTotalTime - moveElapsed < timeValidToTouch)
                    )
                {
                    Jump();

                    if (isDebugTime)
                    {
                        Debug.Log("audio time: " + MusicController.TimeReal 
                            +"  --  game time: " + autoElapsed 
                            + "  --  next state: " + nextState.atTime 
                            + "  --  delta: " + (MusicController.TimeReal - autoElapsed) 
                            + "  --  player point: " + transform.GetRotation2D(Space.World) + "/" + nextState.point
                            + "  --  ");
                    }
                }
            }
        }
    }

    public void Die(bool isCompleted)
    {
        state = PlayerState.DIE;
        character.Dead(isCompleted);
    }

    public void EnablePerfectCoroutine(bool isStop = false)
    {
        if (isStop)
        {
            if (perfectActionCoroutine != null)
            {
                StopCoroutine(perfectActionCoroutine);
                perfectActionCoroutine = null;
            }
        }
        else
        {
            if (perfectActionCoroutine == null)
            {
                perfectActionCoroutine = StartCoroutine(DoPerfectAction());
            }
        }
    }

    IEnumerator DoPerfectAction()
    {
        WaitForSeconds wait0dot1 = new WaitForSeconds(0.1f);

        while (true)
        {
            // Each queued hit pays out after a 0.1 s wait, with another 0.1 s between loops. A 1
            // adds a perfect effect and a perfect score.
            if (GameController.GCState == GCState.START && perfectQueue.Count > 0)
            {
                yield return wait0dot1;

                if (perfectQueue.Dequeue() == 1)
                {
                    GameController.Effects.EmitScore(1);
                    GameController.Effects.EmitPerfect(1);
                    GameManager.SetScore(1, true);
                }
                else
                {
                    GameController.Effects.EmitScore(1);
                    GameManager.SetScore(1, false);
                }
            }

            yield return wait0dot1;
        }
    }
}
