/*
 * Popup for adding or editing one note. ShowAdd and ShowEdit set the mode, index and NoteData
 * before showing, and UIShowed fills the fields from them. The update button writes the field
 * values into that NoteData object and asks MapController to redraw. In edit mode this object is
 * the same one held in MapController.notes, so changes apply in place before the redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MidiEditor
{
    public class UINoteEditor : SceneBehaviour<UINoteEditor>
    {
        [SerializeField] private Text txtIndex;
        [SerializeField] private InputField ifTime;
        [SerializeField] private Dropdown ddNoteType;
        [SerializeField] private Dropdown ddNoteKey;
        [SerializeField] private Button btnUpdate;
        [SerializeField] private Button btnClose;
        [SerializeField] private Button btnDelete;

        private int index;
        private NoteData noteData;

        /// <summary>
        /// Add or Edit; sets the button label, whether delete is shown and which MapController call
        /// is made.
        /// </summary>
        private Type type;

        private void iniUI()
        {
            // Add mode uses index -1, so the index text stays blank.
            txtIndex.text = index >= 0 ? index.ToString() : "";
            ifTime.text = $"{noteData.atTime:0.##}";
            // Options are matched by enum name; an int outside the enum has no matching name, so
            // FindIndex returns -1.
            ddNoteType.value = getValueDropdownNoteType(noteData.noteType);
            ddNoteKey.value = getValueDropdownNoteKey(noteData.noteKey);

            btnUpdate.GetComponentInChildren<Text>().text = type == Type.Add ? "Add" : "Update";
            btnDelete.gameObject.SetActive(type != Type.Add);
        }

        protected override void Start()
        {
            base.Start();
            btnUpdate.onClick.AddListener(btnUpdate_onClick);
            btnClose.onClick.AddListener(btnCloseOnClick);
            btnDelete.onClick.AddListener(btnDeleteOnClick);

            // Both dropdowns start with "Select One", so enum options sit one position later, and
            // btnUpdate_onClick treats value 0 as "leave unchanged".
            setupDdTypeNote();
            setupDdKeyNote();
        }

        protected override void UIShowed()
        {
            base.UIShowed();
            iniUI();
        }

        public void ShowAdd()
        {
            type = Type.Add;
            index = -1;
            noteData = new NoteData();
            // A new note starts at the map time of the current check line.
            noteData.atTime = MapController.instance.currMapTime;
            Show();
        }

        public void ShowEdit(int _index, NoteData _noteData)
        {
            type = Type.Edit;
            index = _index;
            noteData = _noteData;

            // On null, mode and index are already changed but the popup is not shown.
            if (noteData == null)
            {
                Debug.LogWarning("[Show] noteData == null");
                return;
            }

            Show();
        }

        private void setupDdTypeNote()
        {
            ddNoteType.ClearOptions();

            var strings = new System.Collections.Generic.List<string>();
            strings.Add("Select One");

            foreach (NoteType noteType in System.Enum.GetValues(typeof(NoteType)))
            {
                strings.Add(noteType.ToString());
            }

            ddNoteType.AddOptions(strings);
        }

        private void setupDdKeyNote()
        {
            ddNoteKey.ClearOptions();

            var strings = new System.Collections.Generic.List<string>();
            strings.Add("Select One");

            foreach (NoteKey noteKey in System.Enum.GetValues(typeof(NoteKey)))
            {
                strings.Add(noteKey.ToString());
            }

            ddNoteKey.AddOptions(strings);
        }

        public int getValueDropdownNoteType(int noteType)
        {
            var type = (NoteType) noteType;
            var strType = type.ToString();
            return ddNoteType.options.FindIndex(o => o.text == strType);
        }

        public int getValueDropdownNoteKey(int noteKey)
        {
            var key = (NoteKey) noteKey;
            var strKey = key.ToString();
            return ddNoteKey.options.FindIndex(o => o.text == strKey);
        }

        #region Buttons

        private void btnUpdate_onClick()
        {
            // A new note is always added, even with its default values.
            var hasChange = type == Type.Add;

            // Convert.ToSingle parses with the current culture and throws on empty or non-numeric
            // text before any field is changed.
            var time = Convert.ToSingle(ifTime.text.Trim());

            // An existing note whose time, type and key are all unchanged is not updated, and the
            // popup stays open. The time counts as changed only when its shown, rounded text was
            // edited, so an untouched field keeps the note's exact time.
            if (ifTime.text.Trim() != $"{noteData.atTime:0.##}")
            {
                hasChange = true;
                noteData.atTime = time;
            }

            // Option text is parsed back to its enum value and stored as an int.
            if (ddNoteType.value != 0)
            {
                var option = ddNoteType.options[ddNoteType.value];
                var noteType = (int) (NoteType) Enum.Parse(typeof(NoteType), option.text);

                if (noteData.noteType != noteType)
                {
                    hasChange = true;
                    noteData.noteType = noteType;
                }
            }

            if (ddNoteKey.value != 0)
            {
                var option = ddNoteKey.options[ddNoteKey.value];
                var noteKey = (int) (NoteKey) Enum.Parse(typeof(NoteKey), option.text);

                if (noteData.noteKey != noteKey)
                {
                    hasChange = true;
                    noteData.noteKey = noteKey;
                }
            }

            // The popup closes only after a change; otherwise it stays open.
            if (hasChange)
            {
                switch (type)
                {
                    case Type.Add:
                        MapController.instance.addNoteData(noteData);
                        btnCloseOnClick();
                        break;
                    case Type.Edit:
                        MapController.instance.updateNoteData();
                        btnCloseOnClick();
                        break;
                    default:
                        // Only Add and Edit exist, so this branch is reached only by a value
                        // outside them.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void btnDeleteOnClick()
        {
            // Removes the object given to ShowEdit; iniUI hides this button in Add mode.
            MapController.instance.deleteNoteData(noteData);
            btnCloseOnClick();
        }

        private void btnCloseOnClick()
        {
            Hide();
        }

        #endregion

        private enum Type
        {
            Add,
            Edit
        }
    }
}
