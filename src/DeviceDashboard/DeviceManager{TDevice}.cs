/*
 * Keeps one device object per serial address, built the first time the provider accepts a port
 * whose queried device type matches this manager's deviceType, and reused after that. Awake hooks
 * the provider's accept and delist events. An accept for a known address calls Wake, and an accept
 * for an unknown address queries the port and creates a device. A delist for a known address calls
 * Sleep. Addresses are never removed, so a device that is delisted and then accepted again is
 * woken rather than rebuilt.
 */
using System.Collections.Generic;
using Valvalix.HardwareAPI.Runtime.Generated;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public abstract class DeviceManager<TDevice> : DeviceManager
    {
        /// <summary>
        /// Filled only by the accept handler, so TryGetDevice finds only devices that were created
        /// there.
        /// </summary>
        Dictionary<string, TDevice> m_Lookup = new Dictionary<string, TDevice>();

        /// <summary>
        /// Return null to refuse; nothing is stored for that address.
        /// </summary>
        public abstract TDevice CreateDevice(string address);

        public bool TryGetDevice(string address, out TDevice device)
        {
            return m_Lookup.TryGetValue(address, out device);
        }

        protected override void Awake()
        {
            base.Awake();

            serialPortProvider.onAccept.AddListener((address) =>
            {
                if (m_Lookup.TryGetValue(address, out TDevice device))
                {
                    Wake(device);
                }
                else
                {
                    var portInfo = serialPortProvider.Query(address);
                    // A port with no info or of another device type is ignored, and the next
                    // accept queries it again.
                    if (portInfo.info.HasValue && portInfo.info.Value.deviceType == deviceType)
                    {
                        device = CreateDevice(address);
                        // A device that could not be created is not stored, so a later accept
                        // tries again.
                        if (device != null)
                        {
                            // Add cannot hit a duplicate key because TryGetValue just missed this
                            // address.
                            m_Lookup.Add(address, device);
                        }
                    }
                }
            });

            serialPortProvider.onDelist.AddListener((address) =>
            {
                if (m_Lookup.TryGetValue(address, out TDevice device))
                {
                    // A delist for an address that has no device does nothing.
                    Sleep(device);
                }
            });
        }

        /// <summary>
        /// Empty by default; subclasses override Sleep and Wake to react to delist and re-accept.
        /// </summary>
        protected virtual void Sleep(TDevice device)
        {
        }

        protected virtual void Wake(TDevice device)
        {
        }
    }

}
