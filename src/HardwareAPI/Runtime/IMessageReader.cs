using System.IO;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// Reads one message payload and keeps it as its last read data.
    /// </summary>
    public interface IMessageReader
    {
        void Read(in BinaryReader reader);
    }

    /// <summary>
    /// Reads one message payload of type <typeparamref name="T"/>.
    /// </summary>
    public interface IMessageReader<T>
    {
        T data { get; }

        void Read(in BinaryReader reader, out T data);
    }
}
