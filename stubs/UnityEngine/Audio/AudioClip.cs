// Stand-in for UnityEngine.AudioClip (Unity engine): decoded float samples (interleaved) with
// Create / GetData / SetData, plus the host's decoders: .wav (RIFF PCM or float) and .mp3 (NLayer).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Interleaved samples, channels per frame.</summary>
        internal float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create: length, channels and frequency must be above 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        /// <summary>Fills data from offsetSamples (a frame index); a read past the end wraps to the start, as in Unity.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || this.data.Length == 0) return false;
            int start = (offsetSamples % samples + samples) % samples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(start + i) % this.data.Length];
            return true;
        }

        /// <summary>Writes data from offsetSamples (a frame index), wrapping past the end like GetData.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || this.data.Length == 0) return false;
            int start = (offsetSamples % samples + samples) % samples * channels;
            for (int i = 0; i < data.Length && i < this.data.Length; i++) this.data[(start + i) % this.data.Length] = data[i];
            return true;
        }

        // ---- host side: decoding files (what Unity's importer and WWW do) ----

        /// <summary>A clip from a .wav or .mp3 file, named after the file; null (error logged) when it cannot be read.</summary>
        public static AudioClip FromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("AudioClip: no file " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path),
                path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A clip from file contents: RIFF data is read as .wav whatever the flag, else as MP3 when mp3 is set;
        /// null (error logged) when it cannot be decoded.</summary>
        public static AudioClip FromBytes(byte[] data, string name, bool mp3)
        {
            try
            {
                AudioClip clip = data != null && data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" ? ReadWav(data)
                    : mp3 && data != null ? ReadMp3(data) : null;
                if (clip == null || clip.samples == 0) throw new InvalidDataException("not a .wav file" + (mp3 ? " nor MP3 audio" : ""));
                clip.name = name ?? "";
                return clip;
            }
            catch (Exception e)
            {
                Debug.LogError("AudioClip: cannot decode " + name + ": " + e.Message);
                return null;
            }
        }

        private static AudioClip ReadWav(byte[] b)
        {
            if (Encoding.ASCII.GetString(b, 8, 4) != "WAVE") throw new InvalidDataException("RIFF data is not WAVE");
            int format = 0, ch = 0, rate = 0, bits = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(b, body);
                    ch = BitConverter.ToUInt16(b, body + 2);
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                    if (format == 0xFFFE) format = BitConverter.ToUInt16(b, body + 24); // WAVE_FORMAT_EXTENSIBLE: sub-format
                }
                else if (id == "data")
                {
                    if (ch == 0) throw new InvalidDataException("data before fmt chunk");
                    int bytes = bits / 8, count = Math.Min(size, b.Length - body) / bytes;
                    var s = new float[count - count % ch];
                    for (int i = 0; i < s.Length; i++)
                    {
                        int p = body + i * bytes;
                        s[i] = (format, bits) switch
                        {
                            (1, 8) => (b[p] - 128) / 128f,
                            (1, 16) => BitConverter.ToInt16(b, p) / 32768f,
                            (1, 24) => ((b[p] << 8 | b[p + 1] << 16 | b[p + 2] << 24) >> 8) / 8388608f,
                            (1, 32) => BitConverter.ToInt32(b, p) / 2147483648f,
                            (3, 32) => BitConverter.ToSingle(b, p),
                            (3, 64) => (float)BitConverter.ToDouble(b, p),
                            _ => throw new InvalidDataException("unsupported WAVE format " + format + "/" + bits + " bit"),
                        };
                    }
                    return new AudioClip { channels = ch, frequency = rate, samples = s.Length / ch, data = s };
                }
                pos = body + size + (size & 1);
            }
            throw new InvalidDataException("no data chunk");
        }

        private static AudioClip ReadMp3(byte[] b)
        {
            using (var mp3 = new NLayer.MpegFile(new MemoryStream(b)))
            {
                var all = new System.Collections.Generic.List<float>();
                var buffer = new float[mp3.SampleRate * mp3.Channels];
                int n;
                while ((n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < n; i++) all.Add(buffer[i]);
                int frames = all.Count / mp3.Channels;
                float[] s = all.GetRange(0, frames * mp3.Channels).ToArray();
                return new AudioClip { channels = mp3.Channels, frequency = mp3.SampleRate, samples = frames, data = s };
            }
        }
    }
}
