/*
 * Shows one note's index, time, type and key on text meshes, taking the display choices from
 * UINoteEditor's dropdown lookups.
 */
using UnityEngine;

namespace MidiLevel
{
    public class NoteEditor : MonoBehaviour
    {
        [SerializeField]
        TextMesh indexNote;
        [SerializeField]
        TextMesh timeNote;
        [SerializeField]
        TextMesh typeNote;
        [SerializeField]
        TextMesh keyNote;
        [SerializeField]
        GameObject ImgNote;

        [HideInInspector]
        public bool isChecked = false;
        /// <summary>
        /// Written directly, the field changes without the displayed text; setIndexNote updates
        /// both.
        /// </summary>
        public int IndexNote = 0;

        public int getIndexNote()
        {
            return IndexNote;
        }

        public void setIndexNote(int i)
        {
            IndexNote = i;
            indexNote.text = i + "";
        }

        public void setNoteData(NoteData noteData)
        {
            // Shows at most two decimals, e.g. 1.256 appears as 1.26 and 2.0 as 2.
            timeNote.text = string.Format("{0:0.##}", noteData.atTime);
            int index = SceneBehaviour<MidiEditor.UINoteEditor>.instance.getValueDropdownNoteType(noteData.noteType);
            // A negative dropdown index leaves the type label blank instead of naming the value.
            typeNote.text = index < 0 ? "" : ((NoteType)noteData.noteType).ToString();
            index = SceneBehaviour<MidiEditor.UINoteEditor>.instance.getValueDropdownNoteKey(noteData.noteKey);
            keyNote.text = index < 0 ? "" : ((NoteKey)noteData.noteKey).ToString();
        }

        /// <summary>
        /// Clears type and key, the sprite tint and the image, while index and time stay as they
        /// were.
        /// </summary>
        public void clearInfo()
        {
            GetComponent<SpriteRenderer>().color = Color.white;
            ImgNote.SetActive(false);
            typeNote.text = "";
            keyNote.text = "";
        }
    }
}
