/*
 * Maps devices and endpoints to cache keys, and reads or writes their cache files through
 * SystemInformation and SystemInformationReader. Keys are relative paths under the cache root:
 * endpoint entries are JSON under endpoint/<namespace>/<address>, and device names are text under
 * device-names/<device key>. Endpoint reads demand a file written this session with the current
 * FILE_VERSION, while device-name reads skip the session check. SetEndpointCacheEntry and the
 * key-taking SetDeviceNameCacheEntry drop any exception raised while writing; readers report
 * failure through their bool result.
 */
using Valvalix.HardwareAPI.Runtime.Generated;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Valvalix.HardwareAPI.Interop
{
  static class InteropUtility
  {
    /// <summary>
    /// Returns bare file names without extension, not qualified keys, or an empty sequence when the
    /// folder does not exist.
    /// </summary>
    public static IEnumerable<string> GetCachedEndpointKeysForNamespace(string addressNamespace)
    {
      string qualifiedRoot = GetQualifiedCacheRootForEndpointNamespace(addressNamespace);
      string path = Path.Combine(SystemInformation.GetRoot(), qualifiedRoot);
      if (Directory.Exists(path))
        return Directory.GetFiles(path).Select(x => Path.GetFileNameWithoutExtension(x));
      else
        return Enumerable.Empty<string>();
    }
    public static IEnumerable<string> GetCachedDeviceNameKeys()
    {
      string qualifiedRoot = GetQualifiedCacheRootForDeviceName();
      string path = Path.Combine(SystemInformation.GetRoot(), qualifiedRoot);
      if (Directory.Exists(path))
        return Directory.GetFiles(path).Select(x => Path.GetFileNameWithoutExtension(x));
      else
        return Enumerable.Empty<string>();
    }

    /// <summary>
    /// A null or different fileVersion compares non-zero, so entries written with another format
    /// version count as missing.
    /// </summary>
    public static bool CheckEndpointCacheFileVersion(EndpointCacheEntry entry) => string.Compare(entry.fileVersion, EndpointCacheEntry.FILE_VERSION) == 0;

    public static string GetQualifiedCacheRootForEndpointNamespace(string addressNamespace) => Path.Combine("endpoint", addressNamespace);
    public static string GetQualifiedCacheRootForDeviceName() => Path.Combine("device-names");
    /// <summary>
    /// For namespace "usb" and address "3" the key is endpoint/usb/3, using the platform separator,
    /// and the file is endpoint/usb/3.json under the root.
    /// </summary>
    public static string GetQualifiedEndpointCacheKey(IEndpoint endpoint) => Path.Combine(GetQualifiedCacheRootForEndpointNamespace(endpoint.addressNamespace), endpoint.address);

    public static void SetEndpointCacheEntry(IEndpoint endpoint, HeaderCode responseHeaderCode, DeviceInfo deviceInfo, ExtendedDeviceInfo? extendedDeviceInfo)
    {
      // Any exception while capturing process details or writing the file is swallowed, leaving no
      // entry instead of failing the caller.
      try
      {
        EndpointCacheEntry entry;
        entry.fileVersion = EndpointCacheEntry.FILE_VERSION;
        entry.processInfo = ProcessInfo.ForCurrentProcess();
        entry.responseHeaderCode = (byte)responseHeaderCode;
        entry.deviceInfo = deviceInfo;
        entry.extendedDeviceInfo = extendedDeviceInfo;
        string key = GetQualifiedEndpointCacheKey(endpoint);
        SystemInformation.WriteJson(key, entry);
      }
      catch (Exception e)
      {
      }
    }

    public static bool TryGetEndpointCacheEntry(SystemInformationReader reader, string key, out EndpointCacheEntry entry)
    {
      // SessionOnly makes files written before the session start count as missing, and may block
      // until that start time is known.
      if (reader.TryReadJson(key, out entry, SystemInformationFlags.SessionOnly))
        if(CheckEndpointCacheFileVersion(entry))
          return true;
      // On a version mismatch this returns false, but entry still holds the deserialized value.
      return false;
    }
    public static bool TryGetEndpointCacheEntry(SystemInformationReader reader, IEndpoint endpoint, out EndpointCacheEntry entry)
    {
      string key = GetQualifiedEndpointCacheKey(endpoint);
      return TryGetEndpointCacheEntry(reader, key, out entry);
    }
    public static string GetCacheKeyForDevice(int modelNumber, int id, Guid extendedId = default)
    {
      // Model 12 and id 255 give "12-00ff", with the id as at least four hex digits, lowercased.
      // Any non-default extendedId replaces this with its lowercase Guid text.
      return (extendedId == default ? string.Format("{0}-{1:X4}", modelNumber, id) : extendedId.ToString()).ToLowerInvariant();
    }
    public static string GetCacheKeyForDevice(DeviceInfo deviceInfo, ExtendedDeviceInfo extendedDeviceInfo = default) => GetCacheKeyForDevice(deviceInfo.modelNumber, deviceInfo.id, extendedDeviceInfo.deviceId);
    public static string GetCacheKeyForDevice(Device device) => GetCacheKeyForDevice(device.deviceInfo.Value, device.extendedDeviceInfo.Value);

    public static string GetQualifiedDeviceNameCacheKey(string key) => Path.Combine(GetQualifiedCacheRootForDeviceName(), key);

    public static bool TryGetDeviceNameCacheEntry(SystemInformationReader reader, string key, out string name)
    {
      key = GetQualifiedDeviceNameCacheKey(key);
      // There is no session check here, so a name stays readable until the SystemInformationReader
      // sweep deletes files older than the session start.
      if (reader.TryReadText(key, out name, SystemInformationFlags.None))
        return true;
      return false;
    }
    public static bool TryGetDeviceNameCacheEntry(SystemInformationReader reader, int modelNumber, int id, out string name)
    {
      // Only the model-id form of the key is used, so names stored under an extended Guid key are
      // not found by this overload.
      string key = GetCacheKeyForDevice(modelNumber, id);
      return TryGetDeviceNameCacheEntry(reader, key, out name);
    }
    public static bool TryGetDeviceNameCacheEntry(SystemInformationReader reader, DeviceInfo deviceInfo, out string name)
    {
      string key = GetCacheKeyForDevice(deviceInfo);
      return TryGetDeviceNameCacheEntry(reader, key, out name);
    }
    public static bool TryGetDeviceNameCacheEntry(SystemInformationReader reader, Device device, out string name)
    {
      string key = GetCacheKeyForDevice(device);
      return TryGetDeviceNameCacheEntry(reader, key, out name);
    }


    public static void SetDeviceNameCacheEntry(string key, string name)
    {
      try
      {
        key = GetQualifiedDeviceNameCacheKey(key);
        SystemInformation.WriteText(key, name);
      }
      catch (Exception e)
      {
      }
    }
    public static void SetDeviceNameCacheEntry(int modelNumber, int id, string name) => SetDeviceNameCacheEntry(GetCacheKeyForDevice(modelNumber, id), name);
    /// <summary>
    /// Passing a default Guid stores under the same model-id key as the overload without
    /// extendedId.
    /// </summary>
    public static void SetDeviceNameCacheEntry(int modelNumber, int id, Guid extendedId, string name) => SetDeviceNameCacheEntry(GetCacheKeyForDevice(modelNumber, id, extendedId), name);
    public static void SetDeviceNameCacheEntry(DeviceInfo deviceInfo, string name) => SetDeviceNameCacheEntry(GetCacheKeyForDevice(deviceInfo), name);
    public static void SetDeviceNameCacheEntry(DeviceInfo deviceInfo, ExtendedDeviceInfo extendedDeviceInfo, string name) => SetDeviceNameCacheEntry(GetCacheKeyForDevice(deviceInfo, extendedDeviceInfo), name);
    public static void SetDeviceNameCacheEntry(Device device, string name) => SetDeviceNameCacheEntry(GetCacheKeyForDevice(device), name);
  }
}
