using System.IO;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// Base of the readers that copy variable-length data into a caller-owned buffer.
    /// </summary>
    public abstract class BufferedReaderBase
    {
        /// <summary>
        /// Reads <paramref name="count"/> bytes into <paramref name="buffer"/> from
        /// <paramref name="offset"/> and returns how many were read; fewer only at the end of the stream.
        /// </summary>
        protected static int ReadIntoBuffer(BinaryReader reader, byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = reader.Read(buffer, offset + read, count - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            return read;
        }
    }
}
