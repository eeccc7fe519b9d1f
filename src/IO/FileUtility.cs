using System.IO;

namespace Valvalix.IO
{
    public static class FileUtility
    {
        /// <summary>
        /// Opens the file at <paramref name="path"/> for writing: its folder is created first with
        /// <see cref="OpenFileOptions.CreateDirectory"/>, and an existing file is replaced with
        /// <see cref="OpenFileOptions.Overwrite"/>, else opening it throws.
        /// </summary>
        public static Stream OpenWrite(ref string path, ref OpenFileOptions options)
        {
            if ((options & OpenFileOptions.CreateDirectory) != 0)
            {
                var directory = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            var mode = (options & OpenFileOptions.Overwrite) != 0 ? FileMode.Create : FileMode.CreateNew;
            return new FileStream(path, mode, FileAccess.Write);
        }
    }
}
