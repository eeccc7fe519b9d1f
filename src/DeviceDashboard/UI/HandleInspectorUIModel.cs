/*
 * Supplies the device inspector with rows and controls for a wireless handle: static info read
 * from the serial port query, live data re-read on each call, one calibration button and no
 * settings. DeviceInspectorUI calls GetInfoProperties, GetControls and GetFrameRateProvider during
 * Populate, then enumerates GetDataPropreties from Update while the port is accepted.
 */
using Valvalix.HardwareAPI.Unity;
using System;
using System.Collections.Generic;

using UnityEngine.Events;

namespace Valvalix.DeviceDashboard.UI
{
    public class HandleInspectorUIModel : DeviceInspectorUIModel<WirelessTool>
    {
        public override IFrameRateProvider GetFrameRateProvider()
        {
            // The bound device is the frame-rate source, so the inspector's Hz readout tracks this
            // handle.
            return device;
        }

        public override IEnumerable<(string label, string tooltip, UnityAction)>
            GetControls()
        {
            // The lambda reads device when clicked, so it calibrates whichever device is bound at
            // that time.
            yield return ("Calibrate Orientation", "Set the device's orientation "
                + "offset.", () => device.CalibrateOrientation());
        }

        public override IEnumerable<(string label, string tooltip, string value)>
            GetInfoProperties()
        {
            var result = serialPortProvider.Query(address);
            // Info comes from the port query rather than the bound device; the third element of
            // the info tuple holds the handle.
            var (_, _, handle, _) = result.info.Value;
            // This local shadows the inherited device for the rest of the method.
            var device = handle.Value;

            yield return ("Device ID", "The device's abbreviated 16-bit "
                + "identifier.", $"{device.deviceId}");
            yield return ("Device Model #", "The device's model number.",
                $"{device.deviceModelNumber}");
            yield return ("Hardware Version", "The hardware version of the "
                + "device.", $"{device.deviceHardwareVersion}");
            yield return ("Firmware Version", "The device firmware's "
                + "abbreviated 16-bit identifier.",
                $"{device.deviceFirmwareVersion}");
        }

        public override IEnumerable<(string label, string tooltip, string value)>
            GetDataPropreties()
        {
            // The data properties read the device directly, with no null check, so the device must
            // be bound before this list is enumerated.
            yield return ("Is Attached", "Whether the handle is clipped into an "
                + "Inverse3's quick-release mechanism.",
                $"{device.isAttached}");

            yield return ("User Data", "Raw array of user data bytes.",
                $"{device.userDataLength} Bytes");

            // The bound is re-read on every pass; each byte gets an indented row under the User
            // Data header.
            for (var i = 0; i < device.userDataLength; i++) {
                byte userData;
                // If reading a byte throws, for example because the length changed, the list ends
                // here and the orientation rows are skipped.
                try { userData = device[i]; }
                catch (Exception) { yield break; }

                // Pads to three digits, so 7 shows as 007.
                yield return ($"\t[{i}]", null, $"{userData:000}");
            }

            yield return ("Orientation", "Quaternion representing the "
                + "orientation of the handle.", "");
            // Two decimals, so 0.7071 shows as 0.71.
            yield return ("\tX", null, $"{device.quaternion.x:0.00}");
            yield return ("\tY", null, $"{device.quaternion.y:0.00}");
            yield return ("\tZ", null, $"{device.quaternion.z:0.00}");
            yield return ("\tW", null, $"{device.quaternion.w:0.00}");
        }

        public override IEnumerable<(string label, string tooltip,
            UnityAction<object> action)> GetSettings()
        {
            // An empty sequence: handles expose no settings.
            yield break;
        }
    }
}
