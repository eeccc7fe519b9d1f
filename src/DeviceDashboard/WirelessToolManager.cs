/*
 * Builds a WirelessTool for each accepted tool port by cloning devicePrefab under the same parent
 * and binding the clone to the address and the handle's device id. It returns null when the port
 * info or handle is missing, so the base manager stores nothing and tries again on the next
 * accept.
 */
using Valvalix.HardwareAPI.Runtime.Generated;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class WirelessToolManager : DeviceManager<WirelessTool>
    {
        public override DeviceType deviceType => DeviceType.Tool;

        public override WirelessTool CreateDevice(string address)
        {
            var port = serialPortProvider.Query(address);
            if (port.info.HasValue)
            {
                var info = port.info.Value;
                if (info.handle.HasValue)
                {
                    var go = Instantiate(devicePrefab, devicePrefab.transform.parent, false);
                    // Uses any WirelessTool in the clone, including ones on inactive children, or
                    // adds one to the root.
                    var device = go.GetComponentInChildren<WirelessTool>(true) ??
                              go.AddComponent<WirelessTool>();
                    device.Bind(address, info.handle.Value.deviceId);
                    // Activating after Bind means that, with an inactive prefab, the tool's Start
                    // runs only once it is already bound.
                    go.SetActive(true);
                    return device;
                }
            }
            Debug.LogError($"Could not resolve tool info for {address}.", this);
            return null;
        }
    }

}
