/*
 * Supplies the inspector's rows and controls for a haptic controller at one address. OnShow points
 * the data provider at the bound device, and also calibrates orientation the first time a device
 * ID is seen, remembering that in PlayerPrefs. Info rows come from the serial port provider's
 * query for the address. Data rows are read from the provider's haptic thread on each call. The
 * only control is orientation calibration, and there are no settings.
 */
using Valvalix.HardwareAPI.Unity;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.DeviceDashboard.UI
{
    public class ControllerInspectorUIModel : DeviceInspectorUIModel<HapticThread>
    {
        public HapticThreadDataProvider dataProvider;

        /// <summary>
        /// The device itself is the frame-rate source; it stays at its default until the base
        /// class's wait has found it.
        /// </summary>
        public override IFrameRateProvider GetFrameRateProvider()
        {
            return device;
        }

        public override void OnShow()
        {
            base.OnShow();
            // Runs before the null check, so the provider is given whatever the device is at this
            // moment, including none.
            dataProvider.SetSource(device);

            if (device != null) {
                // Auto calibrate the first time a device with a given ID is
                // seen connected.
                var prefKey = $"FirstEncounterFlag:{device.deviceId}";
                // Only the key's existence is checked, and PlayerPrefs keeps it between runs, so
                // calibration happens once per device ID; e.g. ID 42 stores FirstEncounterFlag:42.
                if (!PlayerPrefs.HasKey(prefKey)) {
                    PlayerPrefs.SetInt(prefKey, 0);
                    device.CalibrateOrientation();
                }
            }
        }

        public override IEnumerable<(string label, string tooltip, UnityAction)>
            GetControls()
        {
            // The lambda reads device when clicked, not when the list is built, so it uses the
            // device bound at that time.
            yield return ("Calibrate Orientation", "Set the device's orientation "
                + "offset.", () => device.CalibrateOrientation());
        }

        public override IEnumerable<(string label, string tooltip, string value)>
            GetInfoProperties()
        {
            // Name and device info come from the latest query for this address, and result.info is
            // unwrapped with Value, so this expects the query to carry info.
            var result = serialPortProvider.Query(address);
            var (_, info, _, name) = result.info.Value;
            // This local hides the device property, so the rows below describe the queried info
            // rather than the bound device.
            var device = info.Value;

            yield return ("Device Name", "The device's unique name.",
                name ?? "");
            yield return ("Device ID", "The device's abbreviated 16-bit " +
                "identifier.", $"{device.deviceId}");
            yield return ("Device Model #", "The device's model number.",
                $"{device.deviceModelNumber}");
            yield return ("Hardware Version", "The hardware version of the " +
                "device.", $"{device.deviceHardwareVersion}");
            yield return ("Firmware Version", "The device firmware's " +
                "abbreviated 16-bit identifier.",
                $"{device.deviceFirmwareVersion}");
        }

        public override IEnumerable<(string label, string tooltip, string value)>
            GetDataPropreties()
        {
            // Yields nothing until the data provider has a haptic thread, so the data list stays
            // empty while waiting.
            var thread = dataProvider.hapticThread;
            if (thread == null)
                yield break;

            // Joints 0 to 2 each give an (angle, velocity) pair; all angles are listed first, then
            // all velocities, each with two decimals, e.g. 1.234 shows as 1.23.
            for (var i = 0; i < 3; i++) {
                var (angle, _) = thread[i];
                yield return ($"Joint {i} Angle", $"The angle of joint {i}, relative to"
                    + " its neutral position.", $"{angle:0.00}");
            }

            for (var i = 0; i < 3; i++) {
                var (_, velocity) = thread[i];
                yield return ($"Joint {i} Velocity", $"The estimated angular velocity"
                    + $" of joint {i}.", $"{velocity:0.00}");
            }

            // Group headers carry an empty value, and the tab-indented rows after them hold the
            // components with no tooltip.
            yield return ("Cursor Position", "The position of the Inverse3's cursor, "
                + "relative to its base.", "");
            yield return ("\tX", null, $"{thread.position.x:0.00}");
            yield return ("\tY", null, $"{thread.position.y:0.00}");
            yield return ("\tZ", null, $"{thread.position.z:0.00}");

            yield return ("Cursor Velocity", "The velocity of the Inverse3's cursor, "
                + "relative to its base.", "");
            yield return ("\tX", null, $"{thread.velocity.x:0.00}");
            yield return ("\tY", null, $"{thread.velocity.y:0.00}");
            yield return ("\tZ", null, $"{thread.velocity.z:0.00}");

            yield return ("Orientation", "Quaternion representing the "
                + "orientation of the Inverse3, at its base.", "");
            yield return ("\tX", null, $"{thread.orientation.x:0.00}");
            yield return ("\tY", null, $"{thread.orientation.y:0.00}");
            yield return ("\tZ", null, $"{thread.orientation.z:0.00}");
            yield return ("\tW", null, $"{thread.orientation.w:0.00}");
        }

        /// <summary>
        /// This device type has no settings, so the sequence is empty.
        /// </summary>
        public override IEnumerable<(string label, string tooltip,
            UnityAction<object> action)> GetSettings()
        {
            yield break;
        }
    }
}
