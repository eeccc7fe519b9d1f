/*
 * Abstract data source behind the device inspector, supplying rows of (label, tooltip, value),
 * control buttons, settings and a frame-rate source for one address. The generic subclass also
 * finds the typed device for that address. Bind starts a coroutine that polls its DeviceManager
 * once per frame, so device stays unset until the manager has it.
 */
using Valvalix.HardwareAPI.Unity;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.DeviceDashboard.UI
{
    public abstract class DeviceInspectorUIModel : MonoBehaviour
    {
        public SerialPortProvider serialPortProvider;
        /// <summary>
        /// Set only through Bind.
        /// </summary>
        public string address { get; private set; }

        public abstract IEnumerable<(string label, string tooltip, string value)>
            GetInfoProperties();

        public abstract IEnumerable<(string label, string tooltip, string value)>
            GetDataPropreties();

        public abstract IEnumerable<(string label, string tooltip, UnityAction)>
            GetControls();

        public abstract IEnumerable<
            (string label, string tooltip, UnityAction<object> action)>
            GetSettings();

        public abstract IFrameRateProvider GetFrameRateProvider();

        public virtual void Bind(string address)
        {
            this.address = address;
        }

        public virtual void OnShow() { }
    }

    public abstract class DeviceInspectorUIModel<TDevice> : DeviceInspectorUIModel
    {
        public DeviceManager<TDevice> deviceManager;
        /// <summary>
        /// Keeps its default until WaitForDevice finds the device.
        /// </summary>
        public TDevice device { get; private set; }

        Coroutine m_WaitForDevice;

        public override void Bind(string address)
        {
            base.Bind(address);

            // Rebinding stops the previous wait so a lookup for an older address cannot assign
            // device later.
            if (m_WaitForDevice != null)
                StopCoroutine(m_WaitForDevice);

            m_WaitForDevice = StartCoroutine(WaitForDevice(address));
        }

        System.Collections.IEnumerator WaitForDevice(string address)
        {
            // Polls once per frame until the device is found and has no time limit, so it keeps
            // polling while the manager lacks the address.
            while (true) {
                if (deviceManager.TryGetDevice(address, out var device)) {
                    this.device = device;
                    yield break;
                }
                yield return null;
            }
        }
    }
}
