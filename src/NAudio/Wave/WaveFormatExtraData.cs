using System.IO;
using System.Runtime.InteropServices;

namespace NAudio.Wave
{
    /// <summary>
    /// Wave Format encoding Chunk data
    /// see http://www.sonicspot.com/guide/wavefiles.html
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatExtraData : WaveFormat
    {
        /// <summary>
        /// Extra data
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)] // SizeConst should match extraData.Length - but can't be set this way
        private byte[] extraData = new byte[100];

        /// <summary> Gets the extra bytes </summary>
        public byte[] ExtraData => extraData;

        /// <summary>Used for marshalling, which is the primary mechanism this class uses to read and write the data</summary>
        internal WaveFormatExtraData()
        {

        }

        /// <summary>
        /// Creates a new WaveFormatExtraData override by reading the fmt chunk from a BinaryReader
        /// </summary>
        public WaveFormatExtraData(BinaryReader reader) : base(reader)
        {
            // The base constructor reads the fixed fmt fields and extraSize first, so the extra
            // bytes follow directly in the stream.
            ReadExtraData(reader);
        }

        /// <summary>
        /// Reads the extra data for the fmt chunk
        /// </summary>
        /// <param name="reader">Binary Reader</param>
        internal void ReadExtraData(BinaryReader reader)
        {
            // Nothing is read when extraSize is zero, leaving the 100-byte buffer as zeros.
            if (extraSize > 0)
            {
                // Reads extraSize bytes into a buffer of 100, so extraSize above 100 throws.
                reader.Read(extraData, 0, extraSize);
            }
        }

        /// <summary>
        /// Writes this structure to a BinaryWriter
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer); // also handles extra data since it is marshalled as part of the main structure
            // Writes the extra bytes after the base fields, in the same order ReadExtraData
            // expects them.
            if (extraSize > 0)
            {
                writer.Write(extraData, 0, extraSize);
            }
        }
    }
}
