using System.IO;

namespace GameBase
{
    public static class FileUtils
    {
        /// <summary>
        /// A picked file: its full path, its folder, its name without the extension (e.g. "song")
        /// and an id made from that name (lower case, spaces as underscores).
        /// </summary>
        public class File
        {
            public string filePath;
            public string fileFolder;
            public string fileName;
            public string id;
        }

        /// <summary>Makes a File from a path that the picker answered with.</summary>
        public static File Convert(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            return new File
            {
                filePath = path,
                fileFolder = Path.GetDirectoryName(path)?.Replace('\\', '/'),
                fileName = name,
                id = name.Trim().ToLowerInvariant().Replace(' ', '_')
            };
        }
    }
}
