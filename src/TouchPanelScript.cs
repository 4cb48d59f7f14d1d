/*
 * Forwards each left mouse press to GameController, except presses within 100 pixels of the
 * screen's top edge.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPanelScript : EventTrigger
{
    public static bool isPause;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Input.mousePosition counts up from the bottom, so this is the top band.
            if (Input.mousePosition.y > Screen.height - 100)
                return;
            GameController.instance.TouchHandle();
        }
    }
}
