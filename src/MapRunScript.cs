/*
 * Sets up a map whose trap group starts tilted and swings back once the player acts on it. Run
 * tilts the group by deviationAngle, Action copies the player's speed to start the swing, and
 * OnUpdate, called each frame by MapScript, rotates the group toward zero until it crosses zero.
 */
using UnityEngine;

public class MapRunScript : MonoBehaviour
{
    public MapScript map;
    public float deviationAngle = 35f;
    public float speedInAction = 0f;

    private float direction;

    public void Run()
    {
        map.LightInit(map.appearRange, 5f);
        // The action check starts twice deviationAngle behind the map point, for example -70 for
        // 35.
        map.ColliderInit(-map.appearRange, 5f, -deviationAngle * 2f);

        // SPIKE_RUN_RIGHT tilts negative; every other kind tilts positive.
        direction = map.mapState.mapKind == MapKind.SPIKE_RUN_RIGHT ? -1 : 1;

        map.trap.SetGroupRotate(deviationAngle * direction);
        map.perfectPoint.SetKind(false);
        map.perfectPoint.SetRotation(GameController.GetPerfectXOffset());
        map.perfectPoint.SetYPosition(GameController.GetPerfectYOffset());
    }

    public void Action()
    {
        speedInAction = GameController.Player.currSpeed;
    }

    public void OnUpdate()
    {
        if (speedInAction != 0)
        {
            if (map.trap.trapGroupTransform.GetRotation2D(Space.Self) * direction > 0)
            {
                // The group turns toward zero at 2 × deviationAngle × speed degrees per second.
                // Example: 35 at speed 1 turns 70°/s, about half a second from 35 to 0.
                map.trap.trapGroupTransform.Rotate(2f * Time.smoothDeltaTime * -direction * deviationAngle * speedInAction * Vector3.forward, Space.Self);
            }
            else
            {
                // Once the sign flips the group snaps to exactly zero and the swing stops.
                map.trap.SetGroupRotate(0f);
                speedInAction = 0f;
            }
        }
    }
}
