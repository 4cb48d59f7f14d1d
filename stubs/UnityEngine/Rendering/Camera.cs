// Stand-in for UnityEngine.Camera (Unity engine): a camera filling the Screen, with the screen,
// viewport and world conversions worked out from its transform, size or field of view.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The game is 2D and its scenes' cameras are orthographic, so a new camera starts so here.
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;
        /// <summary>Draw order: a camera of higher depth draws over the others (and takes the pointer).</summary>
        public float depth { get; set; }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged "MainCamera"; failing that, the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        // Half the view's height at a distance along the camera's forward axis.
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }

        /// <summary>Screen pixels (z = distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (local.y / h + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
        }
    }
}
