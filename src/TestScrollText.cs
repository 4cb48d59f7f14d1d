/*
 * Each frame, pressing A appends the current local date and time as a line to the ScrollText, and
 * pressing C clears it.
 */
using UnityEngine;

public class TestScrollText : MonoBehaviour
{
    [SerializeField] ScrollText scrollText;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            scrollText.addLine(System.DateTime.Now.ToString());
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            scrollText.clear();
        }
    }
}
