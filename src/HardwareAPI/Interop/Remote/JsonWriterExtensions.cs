/*
 * Writes diagnostic JSON objects with Newtonsoft.Json for device info, extended device info, the
 * current process, the runtime environment and an assembly's build metadata. Each helper opens and
 * closes a complete object, so it can be written directly after a property name. WriteHello nests
 * all of them under named properties of one object, alongside sender, source, availability and
 * address fields.
 */
using System;
using System.Linq;
using System.Reflection;
using Valvalix.HardwareAPI.Internal;
using Newtonsoft.Json;

namespace Valvalix.HardwareAPI.Interop.Remote
{
    internal static class JsonWriterExtensions
    {
        public static void WriteDeviceInfo(this JsonWriter jsonWriter, DeviceInfo deviceInfo)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("device_id");
            jsonWriter.WriteValue(deviceInfo.id);
            jsonWriter.WritePropertyName("device_model");
            jsonWriter.WriteValue(deviceInfo.modelNumber);
            jsonWriter.WritePropertyName("firmware_version");
            jsonWriter.WriteValue(deviceInfo.firmwareVersion);
            jsonWriter.WritePropertyName("hardware_version");
            jsonWriter.WriteValue(deviceInfo.hardwareVersion);
            jsonWriter.WriteEndObject();
        }

        public static void WriteDeviceInfoExt(this JsonWriter jsonWriter, ExtendedDeviceInfo deviceInfoExt)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("device_id");
            jsonWriter.WriteValue(deviceInfoExt.deviceId);
            jsonWriter.WritePropertyName("firmware_version_id");
            jsonWriter.WriteValue(deviceInfoExt.firmwareVersionId);
            jsonWriter.WriteEndObject();
        }

        public static void WriteProcessInfo(this JsonWriter jsonWriter)
        {
            // Process details are read anew on each call.
            ProcessInfo processInfo = ProcessInfo.ForCurrentProcess();
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("process_id");
            jsonWriter.WriteValue(processInfo.id);
            jsonWriter.WritePropertyName("process_name");
            jsonWriter.WriteValue(processInfo.name);
            jsonWriter.WritePropertyName("process_start_time");
            jsonWriter.WriteValue(processInfo.startTime);
            jsonWriter.WritePropertyName("machine_name");
            jsonWriter.WriteValue(processInfo.machineName);
            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// Reads the time zone, runtime, OS, architecture, culture and user account names from the
        /// local machine at call time; nothing is cached.
        /// </summary>
        public static void WriteEnvironmentInfo(this JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("timezone");
            jsonWriter.WriteValue(TimeZoneInfo.Local.Id);
            jsonWriter.WritePropertyName("dotnet_version");
            jsonWriter.WriteValue(System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription);
            jsonWriter.WritePropertyName("os");
            jsonWriter.WriteValue(Environment.OSVersion.VersionString);
            jsonWriter.WritePropertyName("architecture");
            jsonWriter.WriteValue(System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString());
            jsonWriter.WritePropertyName("culture");
            jsonWriter.WriteValue(System.Globalization.CultureInfo.InstalledUICulture.Name);
            jsonWriter.WritePropertyName("user_name");
            jsonWriter.WriteValue(Environment.UserName);
            jsonWriter.WritePropertyName("user_domain_name");
            jsonWriter.WriteValue(Environment.UserDomainName);
            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// product_name is always the fixed string; the four metadata properties appear only when
        /// the assembly carries them, and configuration is always written.
        /// </summary>
        public static void WriteBuildInfo(
            this JsonWriter jsonWriter,
            Assembly assembly)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("product_name");
            jsonWriter.WriteValue("HardwareAPI CSharp");

            // Fetched once and then searched by the local function below for each key.
            var metadataAttributes = assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute));

            bool TryWriteMetadataAttribute(string metadataAttributeKey, string jsonPropertyName)
            {
                // Takes the first attribute whose Key matches exactly, so a duplicated key
                // contributes only its first value.
                AssemblyMetadataAttribute metadataAttribute = metadataAttributes
                    .Where(g => (g as AssemblyMetadataAttribute).Key == metadataAttributeKey)
                    .Select(n => n as AssemblyMetadataAttribute)
                    .FirstOrDefault();
                // A missing key writes neither name nor value, so the property is left out rather
                // than written as null.
                if (metadataAttribute != null)
                {
                    jsonWriter.WritePropertyName(jsonPropertyName);
                    jsonWriter.WriteValue(metadataAttribute.Value);
                    return true;
                }
                return false;
            }

            var assemblyAttributes = assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute));
            TryWriteMetadataAttribute("ApiVersion", "product_version");
            TryWriteMetadataAttribute("BranchName", "branch_name");
            TryWriteMetadataAttribute("CommitShortSha", "commit_short_sha");
            TryWriteMetadataAttribute("BuildId", "build_id");
            // The name is written before the lookup, so one of the two branches below must supply
            // the value to keep the JSON valid.
            jsonWriter.WritePropertyName("configuration");

            AssemblyConfigurationAttribute configurationAttribute = assemblyAttributes
                .Where(a => a is AssemblyConfigurationAttribute)
                .Select(a => a as AssemblyConfigurationAttribute)
                .FirstOrDefault();

            // Example: a configuration of "Debug" is written as it is, while a missing attribute,
            // "" or "  " all become "Release".
            if (configurationAttribute != null && !string.IsNullOrWhiteSpace(configurationAttribute.Configuration))
            {
                jsonWriter.WriteValue(configurationAttribute.Configuration);
            }
            else
            {
                jsonWriter.WriteValue("Release");
            }

            jsonWriter.WriteEndObject();
        }

#pragma warning disable 0618
        public static void WriteHello(
            this JsonWriter jsonWriter,
            object sender,
            byte responseHeaderCode,
            DeviceInfo deviceInfo,
            string deviceAddress,
            DeviceInfoSource source,
            ExtendedDeviceInfo? deviceInfoExt,
            bool isAvailable)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("sender");
            // Only the runtime type's short name is recorded; sender must not be null because
            // GetType is called on it.
            jsonWriter.WriteValue(sender.GetType().Name ?? "");
            jsonWriter.WritePropertyName("source");
            // Both source and isAvailable are written through string formatting, so the boolean
            // appears as the string "True" or "False" rather than a JSON boolean.
            jsonWriter.WriteValue(string.Format("{0}", source));
            jsonWriter.WritePropertyName("device_wakeup_rhc");
            jsonWriter.WriteValue(responseHeaderCode);
            jsonWriter.WritePropertyName("is_available");
            jsonWriter.WriteValue(string.Format("{0}", isAvailable));
            jsonWriter.WritePropertyName("device_address");
            jsonWriter.WriteValue(deviceAddress);
            jsonWriter.WritePropertyName("device_info");
            jsonWriter.WriteDeviceInfo(deviceInfo);
            // extended_device_info is left out entirely when no extended info is supplied.
            if (deviceInfoExt != null)
            {
                jsonWriter.WritePropertyName("extended_device_info");
                jsonWriter.WriteDeviceInfoExt(deviceInfoExt.Value);
            }
            jsonWriter.WritePropertyName("process_info");
            jsonWriter.WriteProcessInfo();
            jsonWriter.WritePropertyName("environment_info");
            jsonWriter.WriteEnvironmentInfo();
            jsonWriter.WritePropertyName("build_info");
            // Build info is taken from the assembly that contains MessageBus, not from the
            // caller's assembly.
            jsonWriter.WriteBuildInfo(typeof(Valvalix.HardwareAPI.Runtime.MessageBus).Assembly);

            jsonWriter.WriteEndObject();
        }
#pragma warning restore 0618
    }
}
