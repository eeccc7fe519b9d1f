/*
 * Abstract base for device managers that holds the device prefab and the serial port provider;
 * Awake deactivates the prefab so that only its clones become live.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Valvalix.DeviceDashboard
{
    public abstract class DeviceManager : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("handlePrefab")]
        public GameObject devicePrefab;

        [SerializeField, FormerlySerializedAs("portProvider")]
        public SerialPortProvider serialPortProvider;

        public abstract DeviceType deviceType { get; }

        protected virtual void Awake()
        {
            devicePrefab.SetActive(false);
        }
    }
}
