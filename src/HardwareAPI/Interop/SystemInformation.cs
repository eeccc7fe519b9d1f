/*
 * Defines the cached endpoint record and the file layout of the cache under the system temp
 * folder. Each key is a relative path that GetPath turns into a file with a .json or .txt
 * extension. WriteJson and WriteText replace that file fully, and SystemInformationReader reads
 * the same paths back.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Valvalix.HardwareAPI.Runtime.Generated;
using Valvalix.IO;

namespace Valvalix.HardwareAPI.Interop
{
    /// ///////////////////////////////
    // Endpoint Cacheing
    // ////////////////////////////////////
    [Serializable]
    struct EndpointCacheEntry
    {
        /// <summary>
        /// Readers compare this with each stored entry's fileVersion and reject any other value.
        /// </summary>
        public const string FILE_VERSION = "0.0.8";
        public string fileVersion;
        public ProcessInfo processInfo;
        public byte responseHeaderCode;
        public DeviceInfo deviceInfo;
        public ExtendedDeviceInfo? extendedDeviceInfo;

        /// <summary>
        /// Returns a copy with processInfo cleared; the struct is passed by value, so the caller's
        /// entry is unchanged.
        /// </summary>
        public static EndpointCacheEntry UpdateProcessInfo(EndpointCacheEntry entry)
        {
            entry.processInfo = default;
            return entry;
        }
    }

    static class SystemInformation
    {
        public const string DATETIME_FORMAT = "yyyy/MM/dd HH:mm:ss K";
        public static string GetRoot() => Path.Combine(Path.GetTempPath(), "Valvalix", "HardwareAPI");
        /// <summary>
        /// Any FileType other than Json or Text throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetExtension(FileType fileType) => fileType switch
        {
            FileType.Json => "json",
            FileType.Text => "txt",
            _ => throw new ArgumentOutOfRangeException(nameof(fileType))
        };
        public static string GetPath(string key, FileType fileType)
        {
            string extension = GetExtension(fileType);
            // Key endpoint/usb/3 with FileType.Json maps to
            // <temp>/Valvalix/HardwareAPI/endpoint/usb/3.json.
            return Path.Combine(GetRoot(), key + '.' + extension);
        }
        public static void WriteJson<T>(string key, T value)
        {
            string jsonText = JsonConvert.SerializeObject(value, Formatting.Indented);
            using (StreamWriter writer = new StreamWriter(OpenWrite(key, FileType.Json)))
            {
              writer.Write(jsonText);
            }
        }
        public static void WriteText(string key, string text)
        {
            using (StreamWriter writer = new StreamWriter(OpenWrite(key, FileType.Text)))
            {
              writer.Write(text);
            }
        }
        public static Stream OpenWrite(string key, FileType fileType)
        {
            string path = GetPath(key, fileType);
            OpenFileOptions options = OpenFileOptions.CreateDirectory | OpenFileOptions.Overwrite;
            return FileUtility.OpenWrite(ref path, ref options);
        }
        public static void Delete(string key, FileType fileType) => File.Delete(GetPath(key, fileType));
    }
}
