/*
 * Tracks a ground height for the player layer. It records the layer's starting local y, adds 0.4
 * while a road-ground trigger overlaps, and drops back on exit or Reset.
 */
using UnityEngine;

public class GroundChecker : MonoBehaviour
{
    public float currGround;

    private float beginGround;
    private string groundTag = "Road ground";

    void Start()
    {
        // Start reads the player's layer, so the player must be set up before this runs.
        beginGround = GameController.Player.characterLayer.GetLocalPosY();
        currGround = beginGround;
    }

    public void Reset()
    {
        currGround = beginGround;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(groundTag))
        {
            currGround = beginGround + 0.4f;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag(groundTag))
        {
            currGround = beginGround;
        }
    }
}
