using System.IO;

namespace Valvalix.IO
{
    /// <summary>
    /// Reads a value of type <typeparamref name="T"/> from a stream.
    /// </summary>
    public interface IStreamReader<T>
    {
        T Read(in Stream stream);
    }
}
