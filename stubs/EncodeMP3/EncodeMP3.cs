// Stand-in for EncodeMP3 (the AudioClip-to-MP3 encoder script the game calls; outside code): hands
// the clip's samples, as 16-bit PCM, on to Debian's `lame` encoder; ".mp3" is added to a path without it.
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public static class EncodeMP3
{
    public static void convert(AudioClip clip, string path, int bitRate)
    {
        Process lame = Start(clip, ref path, bitRate);
        lame.WaitForExit();
        Done(lame, path);
    }

    /// <summary>Encodes while the coroutine waits; onDone(true) once the file is written.</summary>
    public static IEnumerator convert(Action<bool> onDone, AudioClip clip, string path, int bitRate)
    {
        Process lame = Start(clip, ref path, bitRate);
        while (!lame.HasExited) yield return null;
        onDone?.Invoke(Done(lame, path));
    }

    private static Process Start(AudioClip clip, ref string path, int bitRate)
    {
        if (!path.EndsWith(".mp3")) path += ".mp3";
        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        var pcm = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
            BitConverter.TryWriteBytes(new Span<byte>(pcm, i * 2, 2), (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue));
        var info = new ProcessStartInfo("lame")
        {
            RedirectStandardInput = true, RedirectStandardError = true, UseShellExecute = false,
            ArgumentList = { "--quiet", "-r", "--little-endian", "--signed", "--bitwidth", "16",
                "-s", (clip.frequency / 1000f).ToString(System.Globalization.CultureInfo.InvariantCulture),
                "-m", clip.channels == 1 ? "m" : "j", "-b", bitRate.ToString(), "-", path },
        };
        Process lame = Process.Start(info);
        lame.StandardInput.BaseStream.Write(pcm, 0, pcm.Length);
        lame.StandardInput.Close();
        return lame;
    }

    private static bool Done(Process lame, string path)
    {
        string error = lame.StandardError.ReadToEnd();
        if (lame.ExitCode != 0) UnityEngine.Debug.LogError("[EncodeMP3] lame failed on " + path + ": " + error);
        return lame.ExitCode == 0;
    }
}
