using UnityEngine;

/// <summary>
/// A spike that waits fallHeight above the track and falls onto it once the player comes within
/// two jump distances of the beat point.
/// </summary>
public class MapFallScript : MonoBehaviour
{
    public MapScript map;
    public float fallHeight = 1.5f;
    public float fallSpeed = 8f;

    private bool falling;
    private float groundY;

    public void Run()
    {
        map.LightInit(map.appearRange, 5f);
        map.ColliderInit(-map.appearRange, 5f, -GameController.Player.jumpDistance * 2f);

        groundY = -GameController.CircleRadius + GameController.TrapYOffset;
        map.trap.SetSpriteLocalY(groundY + fallHeight);
        falling = false;

        if (map.perfectPoint)
        {
            map.perfectPoint.SetKind(false);
            map.perfectPoint.SetRotation(GameController.GetPerfectXOffset());
            map.perfectPoint.SetYPosition(GameController.GetPerfectYOffset());
        }
    }

    public void Action()
    {
        falling = true;
    }

    public void OnUpdate()
    {
        if (falling)
        {
            float y = Mathf.MoveTowards(map.trap.trapSpriteTransform.localPosition.y, groundY, fallSpeed * Time.smoothDeltaTime);
            map.trap.SetSpriteLocalY(y);
            falling = y > groundY;
        }
    }
}
