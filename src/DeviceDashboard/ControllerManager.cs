/*
 * Builds a haptic thread for a controller address by querying the serial port provider and, when
 * device info comes back, cloning the device prefab beside the original and ensuring the clone has
 * a HapticThread. Sleep and Wake pause and resume that thread.
 */
using Valvalix.HardwareAPI.Unity;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class ControllerManager : DeviceManager<HapticThread>
    {
        public override DeviceType deviceType => DeviceType.Controller;
        public bool autoRun = true;

        public override HapticThread CreateDevice(string address)
        {
            var (status, devicePair) = serialPortProvider.Query(address);
            if (devicePair != null)
            {
                var (deviceType, info, _, _) = devicePair.Value;
                if (info != null)
                {
                    Debug.Log($"Instantiating haptic thread for {address}.");
                    // The clone is made under the prefab's parent and starts inactive like the
                    // prefab, so the address is set before SetActive(true) wakes its components.
                    GameObject deviceGameObject = Instantiate(devicePrefab, devicePrefab.transform.parent, false);
                    HapticThread hapticThread = deviceGameObject.GetComponentInChildren<HapticThread>(true);
                    if (hapticThread is null)
                    {
                        hapticThread = deviceGameObject.AddComponent<HapticThread>();
                    }
                    hapticThread.deviceAddress = address;
                    deviceGameObject.SetActive(true);

                    if (autoRun)
                    {
                        // With autoRun, the thread starts at once with a callback that always
                        // returns zero force.
                        hapticThread.Run((in Vector3 p) => Vector3.zero);
                    }

                    return hapticThread;
                }
            } 
            
            // Reached when the query yields no device pair or no info; the caller gets null.
            Debug.LogError($"Could not resolve controller info for {address}.", this);
            
            return null;
        }

        protected override void Sleep(HapticThread device)
        {
            device.Pause();
        }

        protected override void Wake(HapticThread device)
        {
            device.Resume();
        }
    }
}
