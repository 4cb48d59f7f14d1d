/*
 * Switches between the normal view and a MIDI editor. show loads GameManager.curStage into a fresh
 * editor instance, configures MapController and hides the listed objects; hide stops map playback,
 * closes the main menu and note editor, destroys the instance and re-shows the objects. Both rely
 * on MapController.instance existing.
 */
using UnityEngine;
using MidiEditor;

public class UIMidiEditorController : YoExts.Singleton<UIMidiEditorController>
{
    public GameObject[] hideGameObject;
    [SerializeField] private GameObject prefabMidiEditorGameObjects;
    private GameObject midiEditorGameObjects;
    private void showGameobject(bool isShow)
    {
        foreach (var v in hideGameObject)
        {
            // Entries that are null or destroyed are skipped.
            if (v)
            {
                v.SetActive(isShow);
            }
        }
    }
    public void show()
    {
        Stage trackData = GameManager.curStage;
        // With no stage, nothing is created or hidden, so a later hide finds no instance to
        // destroy.
        if (trackData == null)
        {
            Debug.LogError("[UITrackMenu]currTrack == null");
            return;
        }
        if (MusicController.IsRealPlaying)
        {
            MusicController.Stop(null, true, 1.5f);
        }
        SceneBehaviour<UIMainMenu>.Show(null);
        this.midiEditorGameObjects = GameObject.Instantiate(this.prefabMidiEditorGameObjects);
        this.midiEditorGameObjects.name = "MidiEditorGameObjects";
        // MapController is configured, given the stage, then asked to generate notes, in that
        // order.
        MapController.instance.updateConfigGame();
        MapController.instance.setCurrentTrack(trackData);
        MapController.instance.generateNote();
        this.showGameobject(false);
    }
    public void hide()
    {
        if (MapController.instance.isPlaying)
        {
            MapController.instance.Play(false);
        }

        SceneBehaviour<UIMainMenu>.Hide(null);
        if (SceneBehaviour<UINoteEditor>.isShow())
        {
            SceneBehaviour<UINoteEditor>.Hide(null);
        }

        // Unity's bool check skips Destroy when show never created an instance or it is already
        // gone.
        if (this.midiEditorGameObjects)
        {
            GameObject.Destroy(this.midiEditorGameObjects);
        }

        this.showGameobject(true);
    }
}
