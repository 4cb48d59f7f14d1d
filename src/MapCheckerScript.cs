using UnityEngine;

/// <summary>
/// Watches the player's angle against its map: past checkIn degrees from the map point the map
/// appears, past checkAction it acts, and once the check-out is on, past the spike (the point plus
/// the jump distance) by checkOut it disappears. The angles are set by ColliderInit.
/// </summary>
public class MapCheckerScript : MonoBehaviour
{
    public MapScript map;

    private float checkIn;
    private float checkOut;
    private float checkAction;
    private bool appeared;
    private bool acted;
    private bool checkOutEnabled;
    private bool checkedOut;

    public void ColliderInit(float checkInRadius, float checkOutRadius, float checkActionRadius)
    {
        checkIn = checkInRadius;
        checkOut = checkOutRadius;
        checkAction = checkActionRadius;
        appeared = false;
        acted = false;
        checkOutEnabled = false;
        checkedOut = false;
    }

    public void EnableCheckOut(bool enable)
    {
        checkOutEnabled = enable;
    }

    void Update()
    {
        if (GameController.GCState != GCState.START)
        {
            return;
        }

        float angle = GameController.Player.currRotation - map.mapState.point;
        if (!appeared && angle >= checkIn)
        {
            appeared = true;
            map.Appear();
        }
        if (!acted && angle >= checkAction)
        {
            acted = true;
            map.Action();
        }
        if (checkOutEnabled && !checkedOut && angle >= GameController.Player.jumpDistance + checkOut)
        {
            checkedOut = true;
            map.Disappear();
        }
    }
}
