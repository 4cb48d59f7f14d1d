/*
 * Coordinates one spike map placed on the circle. Run fills the MapState, runs the trap, the
 * perfect point and whichever variant components are assigned, then rotates the map into place.
 * Variants call LightInit and ColliderInit to build the approaching light and the checker
 * colliders, and the light shape is given trap.Appear to call when it finishes. Action is
 * forwarded to the variants, and Update drives the run and fall variants only while the game is
 * started. Disappear applies checkpoint and star rules, plays the exit and recycles the object
 * after one second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class MapScript : MonoBehaviour
{
    public MapCheckerScript checker;
    public MapTrapScript trap;
    public MapPerfectPoint perfectPoint;
    public MapNormalScript normalSetting;
    public MapFakeScript fakeSetting;
    public MapRunScript runSetting;
    public MapFallScript fallSetting;


    [Header("Light")]
    public CircleShapeScript lightShape;
    public Transform lightShapeTransform;

    [Header("Properties")]
    public MapState mapState;
    public string playerTag = "Player";
    public float timeToAppear = 0.2f;
    public Color startColor = Color.white;
    public Color targetColor = Color.white;

    [HideInInspector] public float appearRange = 150;
    [HideInInspector] public float trapSize = 1;

    public virtual void Awake()
    {
        // One MapState is created per object and is refilled through Init on every Run.
        mapState = new MapState();
    }

    public virtual void Run(MapState ms, float size = 6)
    {
        // The size is reset on each run, so a value from an earlier use of this recycled object
        // doesn't carry over.
        trapSize = 1;

        mapState.Init(ms);
        

        trap.Run();

        if (perfectPoint)
        {
            perfectPoint.Run();
        }

        if (normalSetting)
        {
            normalSetting.Run();
        }

        if (fakeSetting)
        {
            fakeSetting.Run();
        }

        if (runSetting)
        {
            runSetting.Run();
        }

        if (fallSetting)
        {
            fallSetting.Run();
        }

        // The map sits jumpDistance degrees past ms.point.
        transform.SetRotation2D(ms.point + GameController.Player.jumpDistance);
    }

    public virtual void Appear()
    {
        if (lightShape)
        {
            lightShape.Play();
        }
    }

    public virtual void Disappear(bool force = false)
    {
        // After the player dies, a normal disappear is skipped. force bypasses this and also skips
        // the checkpoint handling in OnDisappear.
        if (GameController.Player.state == PlayerState.DIE && !force)
        {
            Debug.Log("PLayer is died!");
            return;
        }

        if (!force)
        {
            OnDisappear();
        }

        trap.Disappear();

        if (lightShape)
        {
            lightShape.Pause();
        }

        if (lightShapeTransform)
        {
            lightShapeTransform.DOLocalMoveZ(GameController.LightBeginZ, .75f).SetDelay(.2f).SetId(GameController.TweenId);
        }

        // The tween's completion after one second recycles the object.
        transform.DOScale(1f, 1f).SetId(GameController.TweenId).OnComplete(delegate
        {
            gameObject.Recycle();
        });
    }

    public virtual void Action()
    {
        checker.EnableCheckOut(true);

        if (fakeSetting)
        {
            fakeSetting.Action();
        }

        if (runSetting)
        {
            runSetting.Action();
        }

        if (fallSetting)
        {
            fallSetting.Action();
        }
    }

    public virtual void ChangeSpikeColor()
    {

    }

    public virtual void ShowTrap()
    {

    }

    public void LightInit(float maxLength, float offset = 5)
    {
        if (lightShape)
        {
            float radius = GameController.CircleRadius;
            float offsetPoint;
            // The first map's light moves at twice the player speed; later maps use 1.2 times.
            float speedScale = mapState.index < 1 ? 2f : 1.2f;

            // The light starts at the previous map's point unless there is no previous map or it
            // lies more than maxLength back. In that case it starts maxLength before this point,
            // clamped at 0. Example: point 400, previous 200 and maxLength 150 give a start of
            // 250.
            if (mapState.preState == null || mapState.point - mapState.preState.point > maxLength)
            {
                offsetPoint = Mathf.Max(mapState.point - maxLength, 0);
            }
            else
            {
                offsetPoint = mapState.preState.point;
            }

            ShapeKind shapeKind = ShapeKind.MOVE;

            if (mapState.mapKind == MapKind.SPIKE_RUN_LEFT || mapState.mapKind == MapKind.SPIKE_FAKE_ACTION)
            {
                shapeKind = ShapeKind.ZOOMOUT;
            }
            else if (mapState.mapKind == MapKind.SPIKE_RUN_RIGHT || mapState.mapKind == MapKind.SPIKE_FALL_DOWN)
            {
                shapeKind = ShapeKind.ZOOMIN;
            }

            // The light is hidden on map index 0.
            lightShape.spriteShapeRenderer.enabled = mapState.index != 0;
            lightShapeTransform.SetRotation2D(offsetPoint - mapState.point + offset * .5f);
            // The travel length is the gap from the start to this point minus offset, and
            // trap.Appear is passed as the finish callback.
            lightShape.Init(shapeKind, radius, GameController.Player.currSpeed * speedScale, mapState.point - offsetPoint - offset, trap.Appear);
        }
    }

    public void ColliderInit(float checkInRadius, float checkOutRadius, float checkActionRadius)
    {
        float curr = mapState.point;
        float cPlayer = GameController.Player.currRotation;

        // If the player has already passed where a check would begin, that radius is cut to the
        // player's current offset. Example: point 300, radius -150 and player at 200 give -100.
        float cIn = curr + checkInRadius > cPlayer ? checkInRadius : cPlayer - curr;
        float cAction = curr + checkActionRadius > cPlayer ? checkActionRadius : cPlayer - curr;

        checker.ColliderInit(cIn, checkOutRadius, cAction);
    }

    public void OnDestroy()
    {

        if (lightShapeTransform)
        {
            lightShapeTransform.DOKill();
        }

        transform.DOKill();

        trap.Destroy();
    }

    void Update()
    {
        // Variants animate only while the game is in START.
        if (GameController.GCState != GCState.START)
        {
            return;
        }

        if (runSetting)
        {
            runSetting.OnUpdate();
        }

        if (fallSetting)
        {
            fallSetting.OnUpdate();
        }
    }

    void OnDisappear()
    {
        // Checkpoint maps and the end map hide their star and emit a star effect. A checkPoint of
        // 0 means none, and non-end checkpoints store one less, so 3 stores 2.
        if (mapState.checkPoint != 0 || mapState.isEnd)
        {
            trap.EnableStar(false);

            if (!mapState.isEnd)
            {
                GameController.CheckPointToReborn(false);
                GameManager.SetCheckpoint(mapState.checkPoint - 1);
            }    

            GameController.Effects.EmitStar(1);
        }

        if (!mapState.inSortList && !mapState.endSortList && mapState.mapKind != MapKind.SPIKE_FAKE_NONE)
        {
            GameController.CheckPointToRebornImmediate(false);
        }
    }
}
