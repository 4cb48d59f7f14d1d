// The stage editor's scene data in the main scene (the host's part, standing in for Unity's scene
// file): what the fill cannot know.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The MIDI creator's strength sliders run 0 to 50, from 5 and 20; the thread dispatcher
        /// its progress goes through is in the scene, as that asset asks (one made on first use
        /// would run its queue a frame late, after the MIDI is done).</summary>
        static partial void StageEditLoaded()
        {
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
            var edit = Object.FindObjectOfType<UIStageEdit>();
            Strength(edit, "minStrengthMidi", 5);
            Strength(edit, "maxStrengthMidi", 20);
        }

        private static void Strength(UIStageEdit edit, string field, float value)
        {
            var slider = (Slider)Get(edit, field);
            slider.wholeNumbers = true;
            slider.maxValue = 50;
            slider.value = value;
        }
    }
}
