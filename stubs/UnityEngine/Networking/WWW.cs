// Stand-in for UnityEngine.WWW (Unity engine, legacy web requests): http(s) through HttpClient and
// file:// from disk, both on a background task; progress, isDone and error change only on the
// frame loop (Stubs.Engine.Updating), a frame after the request at the soonest, so game code sees
// the results on the main thread. While a request is pending a frame waits for it up to one frame
// of real time, so game-time timeouts are not outrun by frames that take no time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false }); // a phone on Wi-Fi: no proxy
        private static List<WWW> active = new List<WWW>();

        private readonly string url;
        private readonly int startFrame = Stubs.Engine.FrameCount;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<(byte[] bytes, string error)> task;
        private float progressNow; // written by the background task
        private bool done;
        private float progressSeen;
        private byte[] data = new byte[0];
        private string errorText;

        static WWW()
        {
            Stubs.Engine.Updating += PollAll;
            Stubs.Engine.Resetting += () => { foreach (WWW w in active.ToArray()) w.Dispose(); };
        }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url ?? "";
            active.Add(this);
            CancellationToken token = cancel.Token;
            task = this.url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
                ? Task.Run(() => ReadFile(this.url.Substring(7)))
                : Task.Run(() => Download(postData, headers, token));
        }

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : progressSeen; } }
        public string error { get { return errorText; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return done ? new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF') : ""; } }
        public override bool keepWaiting { get { return !done; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(1, 1);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(data);
            texture.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
        }

        /// <summary>The downloaded .wav or .mp3 as a clip; null (error logged) when not done, failed or not audio.</summary>
        public AudioClip GetAudioClipCompressed()
        {
            if (!done || errorText != null) return null;
            return AudioClip.FromBytes(data, Path.GetFileNameWithoutExtension(url.Split('?')[0]), true);
        }

        public void Dispose()
        {
            active.Remove(this);
            if (!done) cancel.Cancel();
        }

        private static void PollAll()
        {
            var frame = Stopwatch.StartNew();
            foreach (WWW w in active.ToArray())
            {
                if (w.startFrame >= Stubs.Engine.FrameCount) continue;
                double left = Stubs.Engine.FrameTime * 1000.0 - frame.Elapsed.TotalMilliseconds;
                if (!w.task.IsCompleted && left > 0) w.task.Wait(TimeSpan.FromMilliseconds(left));
                w.Poll();
            }
        }

        /// <summary>Frame-loop side: takes the background progress and, once finished, the result.</summary>
        private void Poll()
        {
            progressSeen = Volatile.Read(ref progressNow);
            if (!task.IsCompleted) return;
            (byte[] body, string err) = task.Result;
            data = body ?? new byte[0];
            errorText = err;
            done = true;
            active.Remove(this);
        }

        private (byte[], string) ReadFile(string path)
        {
            try
            {
                byte[] b = File.ReadAllBytes(path);
                return (b, null);
            }
            catch (Exception e) { return (null, "Couldn't open file " + path + ": " + e.Message); }
        }

        private async Task<(byte[], string)> Download(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                {
                    long? total = response.Content.Headers.ContentLength;
                    var body = new MemoryStream();
                    var buffer = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        body.Write(buffer, 0, n);
                        if (total > 0) Volatile.Write(ref progressNow, Math.Min(0.99f, body.Length / (float)total.Value));
                    }
                    string err = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return (body.ToArray(), err);
                }
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound)
            {
                return (null, "Couldn't resolve host name");
            }
            catch (Exception e) { return (null, e.Message); }
        }
    }
}
