using System;

namespace Valvalix.IO
{
    /// <summary>
    /// How <see cref="FileUtility.OpenWrite"/> treats a missing folder and an existing file.
    /// </summary>
    [Flags]
    public enum OpenFileOptions
    {
        CreateDirectory = 1,
        Overwrite = 2,
    }
}
