/*
 * Wires the editor toolbar's buttons and map slider to camera movement, zoom, playback, saving and
 * the add-note popup. It also shows the last and average tap offsets sent by MapController, and
 * updateUI hides every editing control while playing, leaving only the play button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MidiEditor
{
    public class UIMainMenu : SceneBehaviour<UIMainMenu>
    {
        [SerializeField] private Button btnPlay;
        [SerializeField] private Button btnClose;
        [SerializeField] private Button btnSave;
        [SerializeField] private Button btnUp;
        [SerializeField] private Button btnDown;
        [SerializeField] private Button btnZoomIn;
        [SerializeField] private Button btnZoomOut;
        [SerializeField] private Text txtLastDeltaTouch;
        [SerializeField] private Text txtAvgDeltaTouch;
        [SerializeField] private Slider sliderMap;
        [SerializeField] private Button btnAddNote;

        protected override void Start()
        {
            base.Start();

            btnPlay.onClick.AddListener(btnPlayClick);
            btnClose.onClick.AddListener(btnCloseClick);
            btnSave.onClick.AddListener(btnSaveClick);
            btnUp.onClick.AddListener(btnUpClick);
            btnDown.onClick.AddListener(btnDownClick);
            btnZoomIn.onClick.AddListener(btnZoomInClick);
            btnZoomOut.onClick.AddListener(btnZoomOutClick);
            sliderMap.onValueChanged.AddListener(sliderMap_onValueChanged);
            btnAddNote.onClick.AddListener(btnAddNoteOnClick);
        }

        private void btnZoomOutClick()
        {
            CameraController.instance.PinchOut();
        }

        private void btnZoomInClick()
        {
            CameraController.instance.PinchIn();
        }

        private void btnDownClick()
        {
            CameraController.instance.doMoveCam(Direction.down);
        }

        private void btnUpClick()
        {
            CameraController.instance.doMoveCam(Direction.up);
        }

        private void btnPlayClick()
        {
            // MapController.Play(true) may only reset the view near the end of the map, leaving
            // isPlaying false so the next click tries to play again.
            if (MapController.instance.isPlaying)
            {
                MapController.instance.Play(false);
            }
            else
            {
                MapController.instance.Play(true);
            }
        }

        private void btnCloseClick()
        {
            UIMidiEditorController.instance.hide();
        }

        private void btnSaveClick()
        {
            // Saving writes a new timestamped file each time, and the stage is pointed at that
            // newest path; when nothing is saved the stage keeps its path.
            var url = MapController.instance.UpdateMidiFile();
            if (string.IsNullOrEmpty(url)) return;
            GameManager.curStage.urlMidi = url;
            // The updated stage, now holding the new MIDI path, is persisted right after saving.
            GameManager.SaveUserData(false);
        }

        private void sliderMap_onValueChanged(float value)
        {
            CameraController.instance.updatePositionCamBySlider(value);
        }

        private void btnAddNoteOnClick()
        {
            UINoteEditor.instance.ShowAdd();
        }

        public void setLastDeltaTouch(string str)
        {
            txtLastDeltaTouch.text = str;
        }

        public void setAvgDeltaTouch(string str)
        {
            txtAvgDeltaTouch.text = str;
        }

        /// <summary>
        /// The label is read from the first Text under the play button, which reads "Pause" while
        /// playing.
        /// </summary>
        public void updateUI(bool isPlay)
        {
            btnPlay.GetComponentInChildren<Text>().text = isPlay ? "Pause" : "Play";

            btnClose.gameObject.SetActive(!isPlay);
            btnSave.gameObject.SetActive(!isPlay);
            btnUp.gameObject.SetActive(!isPlay);
            btnDown.gameObject.SetActive(!isPlay);
            btnZoomIn.gameObject.SetActive(!isPlay);
            btnZoomOut.gameObject.SetActive(!isPlay);
            btnAddNote.gameObject.SetActive(!isPlay);
            sliderMap.gameObject.SetActive(!isPlay);
        }


        /// <summary>
        /// Assigning a different value raises onValueChanged, so this also moves the camera through
        /// sliderMap_onValueChanged.
        /// </summary>
        public void setValueSliderMap(float value)
        {
            sliderMap.value = value;
        }
    }
}
