// The start's MIDI tools hub of the main scene and the prefabs it opens (the host's part, standing
// in for Unity's scene and prefab files).
using System.Linq;
using MidiEditor;
using MidiLevel;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The hub (its buttons made by the fill, named after its fields), its popup prefab
        /// fields set; it is what the editor hides while open. The popups wake, then hide until shown.</summary>
        static partial void BuildMidiTools(Transform parent)
        {
            var hub = Child<UIMidiToolsController>(parent, "MidiTools");
            hub.hideGameObject = new[] { hub.gameObject, parent.Find("Main")?.gameObject, parent.Find("MainMenu")?.gameObject };
            Set(hub, "prefPopupMidiInfo", SceneFill.Prefab("PopupMidiInfo", typeof(PopupMidiInfoController), typeof(HideOnStart)));
            Set(hub, "prefPopupMidiLevel", SceneFill.Prefab("PopupMidiLevel", typeof(PopupMidiLevelController), typeof(HideOnStart)));
            Set(hub, "prefPopupMidiEditor", MidiEditorPopup());
            GameObject p = null;
            StageLevelPopupPrefab(ref p);
            if (p != null) Set(hub, "prefPopupStageLevelManager", p);
        }

        /// <summary>The editor's popup: its menu and its note editor (both hidden on start, after they
        /// woke, as the editor shows them by their instances; the note editor's drop-downs hold their
        /// options, which the markers read when first drawn) and its scene objects' prefab.</summary>
        private static GameObject MidiEditorPopup()
        {
            GameObject popup = SceneFill.Prefab("PopupMidiEditor", typeof(UIMidiEditorController));
            GameObject menu = SceneFill.Prefab("UIMainMenu", typeof(UIMainMenu), typeof(HideOnStart));
            menu.transform.SetParent(popup.transform, false);
            Child<Text>(((Button)Get(menu.GetComponent<UIMainMenu>(), "btnPlay")).transform, "Text").text = "Play";
            GameObject noteEditor = SceneFill.Prefab("UINoteEditor", typeof(UINoteEditor), typeof(HideOnStart));
            noteEditor.transform.SetParent(popup.transform, false);
            var ui = noteEditor.GetComponent<UINoteEditor>();
            Child<Text>(((Button)Get(ui, "btnUpdate")).transform, "Text");
            // The drop-downs' options as the prefab holds them, before Start fills them again.
            ((Dropdown)Get(ui, "ddNoteType")).AddOptions(new[] { "Select One" }.Concat(System.Enum.GetNames(typeof(NoteType))).ToList());
            ((Dropdown)Get(ui, "ddNoteKey")).AddOptions(new[] { "Select One" }.Concat(System.Enum.GetNames(typeof(NoteKey))).ToList());
            Set(popup.GetComponent<UIMidiEditorController>(), "prefabMidiEditorGameObjects", MidiEditorObjects());
            return popup;
        }

        /// <summary>The lane (MapController, its start line at 0) with the note marker prefab; the
        /// camera (input, scrolling) whose check line, 2 below its centre, starts on the start line.</summary>
        private static GameObject MidiEditorObjects()
        {
            GameObject root = SceneFill.Prefab("MidiEditorGameObjects", typeof(MapController));
            var map = root.GetComponent<MapController>();
            NoteMarker((NoteEditor)Get(map, "noteEditor"));

            GameObject cam = SceneFill.Prefab("EditorCamera", typeof(Camera), typeof(MoveScript), typeof(CameraController), typeof(InputController));
            cam.transform.SetParent(root.transform, false);
            cam.transform.localPosition = new Vector3(0f, 2f, -10f);
            cam.GetComponent<Camera>().depth = 1;
            Set(cam.GetComponent<CameraController>(), "limitBottonPosition", Get(map, "LineStarting"));
            var input = cam.GetComponent<InputController>();
            Object.DestroyImmediate(((Camera)Get(input, "_camera")).gameObject);
            Set(input, "_camera", cam.GetComponent<Camera>());
            var checkLine = Child<BoxCollider2D>(cam.transform, "CheckLine");
            checkLine.gameObject.AddComponent<TriggerGameObjects>();
            checkLine.isTrigger = true;
            checkLine.size = new Vector2(4f, 0.3f);
            // Behind the notes (z 1), so a tap on a note finds the note.
            checkLine.transform.localPosition = new Vector3(0f, -2f, 11f);

            SceneFill.Prefab("Particles", typeof(ParticleController)).transform.SetParent(root.transform, false);
            return root;
        }

        /// <summary>The note marker the fill made, moved into a prefab of its own (out of the lane):
        /// its texts, and the note's image that taps and the check line meet.</summary>
        private static void NoteMarker(NoteEditor marker)
        {
            marker.name = "NoteEditor";
            marker.transform.SetParent(SceneFill.Prefab("NoteEditorPrefab").transform, false);
            marker.gameObject.AddComponent<SpriteRenderer>();
            GameObject image = (GameObject)Get(marker, "ImgNote");
            image.AddComponent<SpriteRenderer>();
            image.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.25f);
        }
    }
}
