// Stand-in for UnityEngine.Resources (Unity engine): assets from the Resources folder next to the
// program (Stubs.AppSettings.ResourcesFolder), by path without extension as Unity names them:
// TextAsset from text/binary files, blank Sprite / Texture2D from images, AudioClip from .wav/.mp3.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only files with these extensions give assets here; Unity also imports other formats,
        /// such as .ogg sounds or .tga images, as AudioClip and Texture2D, but this stub returns
        /// null for them.
        /// </summary>
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] AudioExtensions = { ".wav", ".mp3" };

        private static Dictionary<(string file, Type kind), Object> loaded = new Dictionary<(string, Type), Object>();
        private static List<(ResourceRequest request, int frame)> pending = new List<(ResourceRequest, int)>();

        static Resources()
        {
            Stubs.Engine.Updating += CompletePending;
            Stubs.Engine.Resetting += () =>
            {
                loaded = new Dictionary<(string, Type), Object>();
                pending = new List<(ResourceRequest, int)>();
            };
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        private static Object Load(string path, Type type)
        {
            foreach (string file in Find(path))
            {
                Object asset = Make(file, type);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<string>(Find(path));
            string folder = ResolveFolder(Split(path));
            if (folder != null)
                found.AddRange(Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
            return found.Distinct().Select(f => Make(f, typeof(T))).Where(a => a != null).Cast<T>().ToArray();
        }

        /// <summary>Loads now; the request reports done on the next frame, as Unity's does.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load(path, typeof(T)) };
            pending.Add((request, Stubs.Engine.FrameCount));
            return request;
        }

        private static void CompletePending()
        {
            foreach (var p in pending.Where(p => p.frame < Stubs.Engine.FrameCount).ToArray())
            {
                pending.Remove(p);
                p.request.Complete();
            }
        }

        private static string[] Split(string path)
        {
            return (path ?? "").Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The folder the parts name, matched without regard to case as Unity does.</summary>
        private static string ResolveFolder(IEnumerable<string> parts)
        {
            string dir = Stubs.AppSettings.ResourcesFolder;
            if (!Directory.Exists(dir)) return null;
            foreach (string part in parts)
            {
                dir = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return dir;
        }

        /// <summary>The files whose name without its last extension is the path's last part.</summary>
        private static IEnumerable<string> Find(string path)
        {
            string[] parts = Split(path);
            if (parts.Length == 0) return new string[0];
            string folder = ResolveFolder(parts.Take(parts.Length - 1));
            if (folder == null) return new string[0];
            return Directory.EnumerateFiles(folder)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>The asset of the wanted type made from a file (the same object each time), or null.</summary>
        private static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type kind = null;
            if (TextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset))) kind = typeof(TextAsset);
            else if (ImageExtensions.Contains(ext) && type == typeof(Sprite)) kind = typeof(Sprite);
            else if (ImageExtensions.Contains(ext) && type.IsAssignableFrom(typeof(Texture2D))) kind = typeof(Texture2D);
            else if (AudioExtensions.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip))) kind = typeof(AudioClip);
            if (kind == null) return null;
            if (loaded.TryGetValue((file, kind), out Object asset) && asset) return asset;

            string name = Path.GetFileNameWithoutExtension(file);
            // Image files are never read here: the Texture2D is a 1 by 1 texture and the Sprite is
            // made from the name alone, whereas Unity gives the imported picture.
            try
            {
                if (kind == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file), name);
                else if (kind == typeof(Sprite)) asset = Sprite.Blank(name);
                else if (kind == typeof(Texture2D)) asset = new Texture2D(1, 1) { name = name };
                else asset = AudioClip.FromFile(file);
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
                return null;
            }
            if (asset != null) loaded[(file, kind)] = asset;
            return asset;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
