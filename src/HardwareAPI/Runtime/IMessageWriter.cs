using System.IO;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// Writes one message payload from its data.
    /// </summary>
    public interface IMessageWriter
    {
        void Write(in BinaryWriter writer);
    }

    /// <summary>
    /// Writes one message payload of type <typeparamref name="T"/>.
    /// </summary>
    public interface IMessageWriter<T>
    {
        T data { get; set; }

        void Write(in BinaryWriter writer, in T data);
    }
}
