/*
 * Holds the editable note list of the current track and lays each note out as a NoteEditor
 * instance at Y = posYStart + speed × atTime, mapping the camera's check line back to a map time
 * with the inverse formula. Notes come from MidiHelper through generateNote and get a start marker
 * at time 0 and an end marker 3 seconds after the last note. Every add, edit or delete runs
 * removeNote, changes the list and then redraws everything. A press from InputController scores a
 * tap against notes at the check line while playing, or opens the note popup when stopped. Saving
 * drops the two markers and writes a new timestamped MIDI file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using MidiLevel;
using UnityEngine.EventSystems;

namespace MidiEditor
{
    [DisallowMultipleComponent]
    public class MapController : YoExts.Singleton<MapController>
    {
        public float speed = 1;

        /// <summary>
        /// Tap window in seconds: an offset up to 0.15 shows the perfect effect, up to 0.30 the
        /// complete effect, and anything larger shows nothing.
        /// </summary>
        [SerializeField] private float deltaTimePerfect = 0.15f;

        /// <summary>
        /// Index 0 and the last index hold the markers added by ProcessNotes, and each NoteEditor
        /// stores its index into this list.
        /// </summary>
        public List<NoteData> notes;
        /// <summary>
        /// World Y of each entry in notes, at the same index.
        /// </summary>
        public List<float> positionNotes;
        public List<NoteEditor> noteEditors = new List<NoteEditor>();

        #region Properties

        [SerializeField] private TextMesh tmCurrTime;

        [Header("Component")] [SerializeField] private Transform transformNotes;
        [SerializeField] private Transform LineStarting;
        [SerializeField] private Transform LineEnding;
        [SerializeField] private NoteEditor noteEditor;

        private MoveScript camMoveScript;

        public float currMapTime;

        private Track currTrack;
        public bool isPlaying;

        /// <summary>
        /// Y of the starting line, where map time 0 is drawn.
        /// </summary>
        private float posYStart;

        #endregion

        #region Touch accuracy

        /// <summary>
        /// Running mean of tap offsets in seconds, with totalTouch as its sample count; reset
        /// clears both on every redraw.
        /// </summary>
        private float avgDeltaTouch = 0;
        private int totalTouch = 0;

        #endregion

        private void Start()
        {
            // The camera's MoveScript is fetched here or in updateConfigGame, whichever runs
            // first.
            camMoveScript = camMoveScript
                ? camMoveScript
                : CameraController.instance.gameObject.GetComponent<MoveScript>();

            posYStart = LineStarting.position.y;

            // The delegate is static and outlives this object, so OnDestroy must remove the
            // handler again.
            InputController.doMouseDown += doMouseDown;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            InputController.doMouseDown -= doMouseDown;
        }

        /// <summary>
        /// checkTouched never changes isPlaying, so a press is either scored or used for selection,
        /// never both.
        /// </summary>
        private void doMouseDown(Vector3 position)
        {
            if (isPlaying)
            {
                checkTouched();
            }

            if (!isPlaying && !EventSystem.current.IsPointerOverGameObject())
            {
                On_SimpleTap(position);
            }
        }

        private void On_SimpleTap(Vector3 position)
        {
            // A hit on a collider with no parent NoteEditor does nothing, while a press on empty
            // space hides the popup.
            Collider2D col = Physics2D.OverlapPoint(position);
            if (col != null)
            {
                var noteEditor = col.GetComponentInParent<NoteEditor>();
                if (noteEditor != null)
                {
                    var index = noteEditor.getIndexNote();

                    // Index 0 is the start marker and is never opened for editing.
                    if (index == 0) return;

                    var note = notes[index];
                    UINoteEditor.instance.ShowEdit(index, note);
                }
            }
            else
            {
                UINoteEditor.Hide();
            }
        }

        private IEnumerator DoLoadMidi()
        {
            // The callback receives the loaded notes and builds the map from them.
            yield return MidiHelper.GetNoteDatas(currTrack, e =>
            {
                Debug.Log("notes.Count " + e.Count);
                ProcessNotes(e);
            });
        }

        /// <summary>
        /// Drops the start marker at index 0 and the end marker at the last index before saving,
        /// so only the notes are written.
        /// </summary>
        private List<NoteData> getNoteSave(List<NoteData> _notes)
        {
            var noteDatas = new List<NoteData>();
            for (var i = 0; i < _notes.Count; i++)
            {
                // With fewer than three entries the result is empty.
                if (i == 0 || i == _notes.Count - 1) continue;

                noteDatas.Add(_notes[i]);
            }

            return noteDatas;
        }

        private string getPathNewMidiFile(string _midiName)
        {
            var path = Application.persistentDataPath + "/Resources/";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The timestamp has minute resolution, so two saves of the same track in the same
            // minute produce the same path.
            var currTime = DateTime.Now.ToString("yyMMddHHmm");
            return path + _midiName + "_" + currTime + ".mid.bytes";
        }

        private void ProcessNotes(List<NoteData> _noteDatas)
        {
            // speed divides every time computed from a Y position; with a non-positive speed the
            // loaded notes are discarded.
            if (speed <= 0)
            {
                Debug.LogError("[ProcessNotes] speed <= 0");
                return;
            }

            Debug.Log("[ProcessNotes] speed:" + speed);

            // The list passed in is kept and changed in place by the inserts below.
            notes = _noteDatas;

            var startData = new NoteData { atTime = 0 };
            notes.Insert(0, startData);

            // Example: a last note at 42.5 s gives an end marker at 45.5 s. An empty input still
            // yields two markers, at 0 and 3.
            var endData = new NoteData { atTime = notes[notes.Count - 1].atTime + 3 };
            notes.Add(endData); 


            drawNote();
        }

        private void drawNote()
        {
            // Old instances are not removed here; every path into drawNote runs removeNote first.
            positionNotes.Clear();
            noteEditors.Clear();

            for (var i = 0; i < notes.Count; i++)
            {
                var noteData = notes[i];
                var timeCurr = noteData.atTime;

                // Example: posYStart -4, speed 2 and atTime 1.5 give posY -1.
                var posY = posYStart + speed * timeCurr;
                positionNotes.Add(posY);

                var noteEditor = addNotes(i, posY, noteData);
                noteEditors.Add(noteEditor);

                if (i == 0 || i == notes.Count - 1)
                {
                    noteEditor.clearInfo();
                }

                if (i == notes.Count - 1)
                {
                    // The end marker's transform becomes the camera's upper scroll limit.
                    CameraController.instance.setTopLimit(noteEditor.transform);
                }
            }

            reset();
        }

        private NoteEditor addNotes(int i, float posY, NoteData noteData)
        {
            var noteEidt = Instantiate(noteEditor);
            // Instance name becomes the prefab name, the index and the note time, such as
            // "NoteEditor 3 1.5".
            noteEidt.name = noteEidt.name.Replace("(Clone)", " ") + i + " " + noteData.atTime;
            noteEidt.transform.SetParent(transformNotes);

            noteEidt.transform.updatePositionY(posY);

            // The index lets On_SimpleTap and checkTouched find the note in notes again.
            noteEidt.setIndexNote(i);
            noteEidt.setNoteData(noteData);

            return noteEidt;
        }

        private void reset()
        {
            avgDeltaTouch = 0;
            totalTouch = 0;
            CameraController.instance.resetPosition();
        }

        private void updateUI(bool isPlay)
        {
            // Both starting and stopping clear isChecked, so every note can be scored again on the
            // next run.
            clearNoteChecked();

            if (isPlay)
            {
                // The label is blanked because calcCurrentTime stops updating it while playing.
                tmCurrTime.text = "";
            }

            UIMainMenu.instance.updateUI(isPlay);
        }

        private void clearNoteChecked()
        {
            foreach (var noteEditor in noteEditors)
            {
                noteEditor.isChecked = false;
            }
        }

        private void Update()
        {
            calcCurrentTime();
        }

        private void calcCurrentTime()
        {
            if (isPlaying) return;

            // Example: a check line at Y 2 with posYStart -4 and speed 2 gives (2 + 4) / 2 = 3 s;
            // the label changes only when the value does.
            var currMapTime_ = (CameraController.getCheckLine() - posYStart) / speed;

            if (currMapTime != currMapTime_)
            {
                currMapTime = currMapTime_;
                tmCurrTime.text = $"{currMapTime:0.##}";
            }
        }

        private List<NoteEditor> getNoteEditor(List<GameObject> objects)
        {
            var noteEditors = new List<NoteEditor>();

            // Iterates over a copy so null entries can be pruned from the caller's list; destroyed
            // Unity objects also compare equal to null.
            foreach (var obj in objects.ToList())
            {
                if (obj == null)
                {
                    objects.Remove(obj);
                    continue;
                }

                var parent = obj.transform.parent;
                if (parent != null)
                {
                    var noteEdit = parent.GetComponent<NoteEditor>();
                    // Only notes not yet scored are returned, in the order of the trigger list.
                    if (noteEdit != null && !noteEdit.isChecked)
                    {
                        noteEditors.Add(noteEdit);
                    }
                }
            }

            return noteEditors;
        }

        public void generateNote()
        {
            removeNote();
            StartCoroutine(DoLoadMidi());
        }

        #region ToMidi

        public void CreateMidiFile(AudioClip _audio, Action<bool> onDone = null)
        {
            var audio = _audio;
            if (audio == null)
            {
                Debug.LogError("[CreateMidiFile] audio null!");
                return;
            }

            var path = Application.persistentDataPath + "/Resources";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Unlike saves, this path has no timestamp, so converting the same clip again targets
            // the same file; onDone is not called when the clip is null.
            var final = path + "/" + audio.name + ".mid.bytes";

            MidiHelper.AudioClipToMidiFile(
                isDone => { onDone?.Invoke(isDone); },
                audio,
                final, 5f, 20f);
        }

        public string UpdateMidiFile()
        {
            if (notes == null || notes.Count == 0)
            {
                UIToast.ShowNotice("[UpdateMidiFile] No thing to save!");
                // An empty string tells the caller nothing was written. A list holding only the
                // two markers still writes a file with no notes.
                return "";
            }

            // setCurrentTrack must have run first, because its id names the file.
            var path = getPathNewMidiFile(currTrack.id);
            var noteDatas = getNoteSave(notes);

            MidiUtils.NoteDataToFileMidi(isDone =>
            {
                if (isDone)
                {
                    UIToast.ShowNotice("[UpdateMidiFile] Finished!");
                }
                else
                {
                    UIToast.ShowNotice("[UpdateMidiFile] No finished!");
                }
            }, path, noteDatas, MidiUtils.TicksPerQuarter, 500000u);
            
            Debug.Log("New path file midi: " + path);

            // The path is returned regardless of the isDone result, which only sets the toast
            // text.
            return path;
        }

        #endregion

        #region Modifier note

        public void addNoteData(NoteData note)
        {
            removeNote();

            notes.Add(note);
            // OrderBy is stable, so a note added at the same time as an existing one goes after
            // it, and the start marker stays first unless a note has a negative time.
            notes = notes.OrderBy(x => x.atTime).ToList();

            drawNote();
        }

        public void updateNoteData()
        {
            removeNote();

            // The popup has already changed the NoteData object in place, so only sorting and
            // redrawing remain.
            notes = notes.OrderBy(x => x.atTime).ToList();
            drawNote();
        }

        public void deleteNoteData(NoteData noteData)
        {
            removeNote();

            // Removes the first entry that equals the given object.
            notes.Remove(noteData);
            drawNote();
        }

        public void removeNote()
        {
            transformNotes.ClearChild();
            positionNotes.Clear();
            Debug.Log("removeNote finished!");
        }
        #endregion

        public void Play(bool isPlay)
        {
            // Starting within one second of the end marker only resets the view; with the end
            // marker at 45.5 s, pressing play at 44.6 s resets and isPlaying stays false.
            if (isPlay && currMapTime > (notes[notes.Count - 1].atTime - 1))
            {
                reset();
                return;
            }

            isPlaying = isPlay;
            updateUI(isPlay);

            if (isPlay)
            {
                // The camera is unpaused from the callback given to MusicController.Play rather
                // than right away.
                MusicController.Play(currMapTime, false, 0, 0, () =>
                {
                    camMoveScript.isPause = false;
                });
            }
            else
            {
                camMoveScript.isPause = true;
                MusicController.Pause(true);
            }
        }

        public void Restart()
        {
            isPlaying = false;
            camMoveScript.isPause = true;

            if (MusicController.IsRealPlaying)
            {
                Debug.Log("MusicController.instance.Stop");
                MusicController.Stop(null, true, 1.5f);
            }
        }

        public void updateConfigGame()
        {
            Debug.Log("updateConfigGame speed " + speed);

            camMoveScript = camMoveScript
                ? camMoveScript
                : CameraController.instance.gameObject.GetComponent<MoveScript>();

            // The camera starts paused and takes the same speed value that drawNote uses to space
            // notes.
            camMoveScript.isPause = true;
            camMoveScript.speed = speed;
            camMoveScript.direction = Direction.up;
        }

        public void setCurrentTrack(Track track)
        {
            currTrack = track;
        }

        #region Perfect

        public void checkTouched()
        {
            var triggers = CameraController.instance.getTrigerObjects();
            if (triggers == null || triggers.Count == 0) return;

            var noteEditors = getNoteEditor(triggers);

            if (noteEditors != null && noteEditors.Count > 0)
            {
                // Only the first unscored note is taken, and marking it checked stops the same
                // note from being scored twice.
                var noteEditor = noteEditors[0];

                noteEditor.isChecked = true;

                var atTime = notes[noteEditor.IndexNote].atTime;
                var currTime = (CameraController.getCheckLine() - posYStart) / speed;

                // Negative when the tap is early. With a 0.15 window, -0.2 shows the complete
                // effect and 0.35 shows nothing but still counts toward the average.
                var deltaCurrTime = currTime - atTime;

                if (Mathf.Abs(deltaCurrTime) <= deltaTimePerfect)
                {
                    ParticleController.instance.showPerfect();
                }
                else if (Mathf.Abs(deltaCurrTime) <= 2 * deltaTimePerfect)
                {
                    ParticleController.instance.showComplete();
                }

                UIMainMenu.instance.setLastDeltaTouch("L: " + $"{deltaCurrTime:0.##}");

                // Example: an average of 0.1 over 2 taps plus a new 0.4 gives (0.2 + 0.4) / 3 =
                // 0.2.
                avgDeltaTouch = (avgDeltaTouch * totalTouch + deltaCurrTime) / (totalTouch + 1);
                totalTouch += 1;

                UIMainMenu.instance.setAvgDeltaTouch("A: " + $"{avgDeltaTouch:0.##}");
            }
        }

        #endregion
    }
}
