// Stand-in for UnityEngine.FFTWindow (Unity engine), and the engine stand-in's own FFT
// (Stubs.Spectrum), used by AudioSource.GetSpectrumData and the RhythmTool stand-in's analysis.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
}

namespace Stubs
{
    public static class Spectrum
    {
        private static readonly Dictionary<(FFTWindow, int), float[]> windows = new Dictionary<(FFTWindow, int), float[]>();

        /// <summary>The window function of n points (cached).</summary>
        public static float[] Window(FFTWindow type, int n)
        {
            lock (windows)
            {
                if (windows.TryGetValue((type, n), out float[] w)) return w;
                w = new float[n];
                for (int i = 0; i < n; i++)
                {
                    double x = 2 * Math.PI * i / (n - 1);
                    w[i] = (float)(type switch
                    {
                        FFTWindow.Triangle => 1 - Math.Abs((i - (n - 1) / 2.0) / (n / 2.0)),
                        FFTWindow.Hamming => 0.54 - 0.46 * Math.Cos(x),
                        FFTWindow.Hanning => 0.5 - 0.5 * Math.Cos(x),
                        FFTWindow.Blackman => 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x),
                        FFTWindow.BlackmanHarris => 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x),
                        _ => 1.0,
                    });
                }
                return windows[(type, n)] = w;
            }
        }

        /// <summary>In-place radix-2 complex FFT; the length must be a power of two.</summary>
        public static void Fft(float[] re, float[] im)
        {
            int n = re.Length;
            if (n == 0 || (n & (n - 1)) != 0) throw new ArgumentException("FFT length must be a power of two, not " + n);
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            float[] cos = Twiddles(n, true), sin = Twiddles(n, false);
            for (int len = 2; len <= n; len <<= 1)
            {
                int half = len >> 1, step = n / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < half; k++)
                    {
                        int a = i + k, b = a + half;
                        float cr = cos[k * step], ci = sin[k * step];
                        float tr = re[b] * cr - im[b] * ci, ti = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                    }
            }
        }

        private static readonly Dictionary<(int, bool), float[]> twiddles = new Dictionary<(int, bool), float[]>();

        private static float[] Twiddles(int n, bool cos)
        {
            lock (twiddles)
            {
                if (twiddles.TryGetValue((n, cos), out float[] t)) return t;
                t = new float[n / 2];
                for (int k = 0; k < t.Length; k++) t[k] = (float)(cos ? Math.Cos(-2 * Math.PI * k / n) : Math.Sin(-2 * Math.PI * k / n));
                return twiddles[(n, cos)] = t;
            }
        }

        /// <summary>Windows the 2 * magnitudes.Length samples in block and writes the magnitudes of the lower half of
        /// the spectrum, scaled so that a full-scale sine gives about 1 in its bin. block is overwritten.</summary>
        public static void Magnitudes(float[] block, FFTWindow window, float[] magnitudes)
        {
            int n = block.Length;
            float[] w = Window(window, n);
            var im = new float[n];
            double sum = 0;
            for (int i = 0; i < n; i++) { block[i] *= w[i]; sum += w[i]; }
            Fft(block, im);
            float scale = (float)(2 / sum);
            for (int k = 0; k < magnitudes.Length; k++) magnitudes[k] = (float)Math.Sqrt(block[k] * block[k] + im[k] * im[k]) * scale;
        }
    }
}
