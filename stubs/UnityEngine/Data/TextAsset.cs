// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file from Resources; text
// decodes the bytes (UTF-8 unless a byte-order mark says otherwise), ToString gives the text.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;
        private string decoded;

        public TextAsset(string text) { decoded = text ?? ""; data = Encoding.UTF8.GetBytes(decoded); }

        internal TextAsset(byte[] data, string name) { this.data = data; this.name = name; }

        public byte[] bytes { get { return data; } }

        public string text
        {
            get
            {
                if (decoded == null)
                    using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                        decoded = reader.ReadToEnd();
                return decoded;
            }
        }

        public override string ToString() { return text; }
    }
}
