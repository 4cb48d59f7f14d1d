using UnityEngine;

/// <summary>
/// Moves the object up or down at speed world units per second while not paused; the MIDI editor's
/// camera scrolls along the note lane with it.
/// </summary>
public class MoveScript : MonoBehaviour
{
    public bool isPause;
    public float speed;
    public Direction direction;

    private void Update()
    {
        if (isPause) return;
        transform.Translate(0, (direction == Direction.up ? 1 : -1) * speed * Time.deltaTime, 0);
    }
}
