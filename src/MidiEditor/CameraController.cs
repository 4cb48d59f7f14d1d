/*
 * Scrolls the camera vertically between a bottom and a top limit, and keeps a UI map slider in
 * sync with its height. The limits only take effect after setTopLimit copies yMin and yMax from
 * the limit transforms. Positions are tested at a check line that sits deltaDistance below the
 * camera. Each frame, Update stops MapController playback and snaps the camera back when that line
 * leaves [yMin, yMax]. Manual moves and pinch zoom are ignored while the map is playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MidiEditor
{
    public class CameraController : LorvoTor.Singleton<CameraController>
    {
        [HideInInspector]
        public float scale=1;
		[SerializeField]
		float minSize = 5;
		[SerializeField]
		float normalSize = 5;
		[SerializeField]
		float maxSize = 10;
		float yMin;
		float yMax;
		/// <summary>
		/// Offset between the camera's y and its check line; the camera rests at yMin +
		/// deltaDistance when the check line is on the bottom limit.
		/// </summary>
		float deltaDistance = 2;

		[Header("Component")]
		[SerializeField]
		Transform limitTopPosition;
		[SerializeField]
        Transform limitBottonPosition;

		TriggerGameObjects trigObject;
		Camera currCamera;

		void Start()
		{
			currCamera = GetComponent<Camera>();
			trigObject = GetComponentInChildren<TriggerGameObjects>();
        }

		void Update()
		{
			checkStop();
		}

		void checkStop()
		{
			// Snapping puts the check line exactly on the crossed limit, e.g. check line above
			// yMax moves the camera to yMax + 2.
			if (getCheckLine() < yMin || getCheckLine() > yMax)
			{
				MapController.instance.Play(false);
			}
			if (getCheckLine() < yMin)
			{
                changePositionCam(yMin + deltaDistance);
			}
            if (getCheckLine() > yMax)
            {
                changePositionCam(yMax + deltaDistance);
            }
        }

        float _getCheckLine()
        {
            return transform.position.y - deltaDistance;
        }

        void changePositionCam(float newPosY)
        {
            // Guard for unset limits: before setTopLimit runs, both are 0 and the camera is left
            // alone.
            if (yMin <= 0 && yMax <= 0) return;
            transform.updatePositionY(newPosY);
			updateValueSliderMap(newPosY);
        }

        void updateValueSliderMap(float newPosY)
        {
			// Maps the check line to 0..1, e.g. yMin 0, yMax 10, delta 2: camera y 2 gives 0, y 12
			// gives 1.
			float newValue = (newPosY - (yMin + deltaDistance)) / (yMax - yMin);
			SceneBehaviour<UIMainMenu>.instance.setValueSliderMap(newValue);
        }

        public void setTopLimit(Transform toplimit)
		{
            limitTopPosition = toplimit;
			yMin = limitBottonPosition.position.y;
			yMax = limitTopPosition.position.y;
		}

		public void PinchIn()
		{
			if (MapController.instance.isPlaying) return;
			if (currCamera.orthographicSize < maxSize)
			{
				// Zooms out one step by doubling the view, e.g. 5 becomes 10, clamped to maxSize.
				currCamera.orthographicSize *= 2f;
				currCamera.orthographicSize = Mathf.Clamp(currCamera.orthographicSize, minSize, maxSize);
			}
		}

		public void PinchOut()
		{
			if (MapController.instance.isPlaying) return;
			if (currCamera.orthographicSize > minSize)
			{
				// Halves the view, e.g. 10 becomes 5, clamped to minSize.
				currCamera.orthographicSize /= 2f;
				currCamera.orthographicSize = Mathf.Clamp(currCamera.orthographicSize, minSize, maxSize);
			}
		}

		public void doMoveCam(Direction direction)
		{
			if (MapController.instance.isPlaying) return;
			// Blocks only a move further past a limit it already touches; a step can still
			// overshoot, and the next Update then snaps back.
			if (getCheckLine() <= yMin && direction == Direction.down ||
				getCheckLine() >= yMax && direction == Direction.up) return;
			
			// Step grows with zoom, e.g. scale 1, size 10, normalSize 5 moves 2 units.
			float yCamMove = scale * currCamera.orthographicSize / normalSize;
			
			if (direction == Direction.up)
				transform.Translate(0, yCamMove, 0);
			else if(direction == Direction.down)
				transform.Translate(0, -yCamMove, 0);
			
			updateValueSliderMap(transform.position.y);
		}

		public void resetPosition()
		{
            changePositionCam(yMin + deltaDistance);
		}

		public List<GameObject> getTrigerObjects()
		{
			if (trigObject == null)
			{
				Debug.LogWarning("[getTrigerObjects] trigObject == null");
				// Callers must handle null when no TriggerGameObjects child was found in Start.
				return null;
			}
			return trigObject.getGameObjects();
		}

		public static float getCheckLine()
		{
			return instance._getCheckLine();
        }

		public void updatePositionCamBySlider(float value)
		{
			// Inverse of updateValueSliderMap: value 0 gives yMin + delta, value 1 gives yMax +
			// delta.
			float y = yMin + deltaDistance + value*(yMax + deltaDistance - (yMin + deltaDistance));
			transform.updatePositionY(y);
		}
	}
}
