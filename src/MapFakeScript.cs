using UnityEngine;

/// <summary>
/// A filler map between distant beats, never to be jumped: SPIKE_FAKE_NONE shows no spike, and
/// SPIKE_FAKE_ACTION shows one that sinks out of the track when the player comes within two jump
/// distances.
/// </summary>
public class MapFakeScript : MonoBehaviour
{
    public MapScript map;

    public void Run()
    {
        map.LightInit(map.appearRange, 5f);
        map.ColliderInit(-map.appearRange, 5f, -GameController.Player.jumpDistance * 2f);

        map.trap.EnableGroup(map.mapState.mapKind == MapKind.SPIKE_FAKE_ACTION);
        if (map.perfectPoint)
        {
            map.perfectPoint.perfectGroupTransform.gameObject.SetActive(false);
        }
    }

    public void Action()
    {
        if (map.mapState.mapKind == MapKind.SPIKE_FAKE_ACTION)
        {
            map.trap.DoMoveYTrap(-GameController.CircleRadius - 1f);
        }
    }
}
