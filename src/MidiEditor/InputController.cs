/*
 * Turns the first touch into world-space press, drag and release events and broadcasts them to
 * listeners through the three static delegates. The press position in pointStart links the steps:
 * a press sets it, drag and release are reported only while it is non-zero, and release clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MidiEditor
{
    public class InputController : YoExts.Singleton<InputController>
    {
        [SerializeField] private Camera _camera;

        /// <summary>
        /// World position of the current press; Vector3.zero means no gesture is active, so a press
        /// landing exactly on the world origin gets no drag or release events.
        /// </summary>
        private Vector3 pointStart;
        private Vector3 pointDrag;
        private Vector3 pointEnd;

        public static System.Action<Vector3> doMouseDown;
        public static System.Action<Vector3, Vector3> doMouseDrag;
        public static System.Action<Vector3> doMouseUp;

        /// <summary>
        /// Each frame the touch state is read through processForMobile.
        /// </summary>
        private void Update()
        {
            processForMobile();
        }

        private void processForEditor()
        {
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                mouseDown();
            }

            if (Input.GetMouseButton(0) && !pointStart.Equals(Vector3.zero))
            {
                mouseDrag();
            }

            if (Input.GetMouseButtonUp(0) && !pointStart.Equals(Vector3.zero))
            {
                mouseUp();
            }
        }

        private void processForMobile()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                // A touch that begins over a UI element never sets pointStart, so its later moves
                // and its end are ignored as well.
                if (touch.phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                {
                    mouseDown();
                }
                else if (touch.phase == TouchPhase.Moved && !pointStart.Equals(Vector3.zero))
                {
                    mouseDrag();
                }
                else if (touch.phase == TouchPhase.Ended && !pointStart.Equals(Vector3.zero))
                {
                    mouseUp();
                }
            }
        }

        private void mouseDown()
        {
            pointStart = _camera.ScreenToWorldPoint(Input.mousePosition);

            doMouseDown?.Invoke(pointStart);
        }

        private void mouseDrag()
        {
            var pointTemp = _camera.ScreenToWorldPoint(Input.mousePosition);

            // Frames where the pointer stays on the last reported drag point are skipped, and a
            // drag back onto the start point is not reported.
            if (pointDrag == pointTemp)
            {
                return;
            }

            pointDrag = pointTemp;
            
            if(pointDrag != pointStart)
            {
                doMouseDrag?.Invoke(pointStart, pointDrag);
            }
        }

        private void mouseUp()
        {
            // The gesture is closed before any listener runs; pointEnd is computed only when a
            // listener is attached.
            pointStart = Vector3.zero;

            if (doMouseUp != null)
            {
                pointEnd = _camera.ScreenToWorldPoint(Input.mousePosition);
                doMouseUp(pointEnd);
            }
        }
    }
}
