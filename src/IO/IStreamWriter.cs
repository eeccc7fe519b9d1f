using System.IO;

namespace Valvalix.IO
{
    /// <summary>
    /// Writes a value of type <typeparamref name="T"/> to a stream.
    /// </summary>
    public interface IStreamWriter<T>
    {
        void Write(in T data, in Stream stream);
    }
}
