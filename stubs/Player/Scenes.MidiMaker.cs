// The MIDI maker's scene (`-- midimaker`): the tool with the services it calls through statics.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterMidiMaker() { AddTool("midimaker", BuildMidiMaker); }

        private static void BuildMidiMaker()
        {
            BuildAudioToolServices();
            Root<MidiEditor.ParticleController>("ParticleController");
            LabelledButton(Root<UIMidiMakerController>("MidiMaker"), "btnPause", "Pause");
        }

        /// <summary>Music (RhythmTool), file loading and the device's picker, as the tools' scenes hold them.</summary>
        private static void BuildAudioToolServices()
        {
            var music = Root<MusicController>("MusicController").gameObject;
            music.AddComponent<RhythmTool>();
            music.AddComponent<RhythmEventProvider>();
            Root<WWWHelper>("WWWHelper");
            Root<PickerHelper>("PickerHelper");
        }

        /// <summary>A button with its label, set into the owner's field of that name (the fill makes bare buttons).</summary>
        private static void LabelledButton(Component owner, string field, string label)
        {
            Button button = Child<Button>(owner.transform, field);
            Child<Text>(button.transform, "Text").text = label;
            Set(owner, field, button);
        }
    }
}
