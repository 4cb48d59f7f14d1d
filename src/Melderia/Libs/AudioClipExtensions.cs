using UnityEngine;

namespace Melderia.Libs
{
    public static class AudioClipExtensions
    {
        /// <summary>A new clip holding the samples from start to end (seconds), all channels.</summary>
        public static AudioClip MakeSubclip(this AudioClip clip, float start, float end)
        {
            int frames = (int)((end - start) * clip.frequency);
            var data = new float[frames * clip.channels];
            clip.GetData(data, (int)(start * clip.frequency));
            AudioClip sub = AudioClip.Create(clip.name + "_sub", frames, clip.channels, clip.frequency, false);
            sub.SetData(data, 0);
            return sub;
        }
    }
}
