using UnityEngine;

/// <summary>
/// A plain spike: the light runs up to it, the map acts at its beat point, and the perfect marker
/// is small inside a short-note run.
/// </summary>
public class MapNormalScript : MonoBehaviour
{
    public MapScript map;

    public void Run()
    {
        map.LightInit(map.appearRange, 5f);
        map.ColliderInit(-map.appearRange, 5f, 0f);

        if (map.perfectPoint)
        {
            map.perfectPoint.SetKind(map.mapState.inSortList);
            map.perfectPoint.SetRotation(GameController.GetPerfectXOffset());
            map.perfectPoint.SetYPosition(GameController.GetPerfectYOffset());
        }
    }
}
