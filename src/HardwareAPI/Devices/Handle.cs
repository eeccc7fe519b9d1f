/*
 * Tracks a wireless handle through the status messages its bus delivers. Open wakes the device,
 * reads its ids, then subscribes OnStatus, which stores each status carrying this device's id
 * under m_StateMutex and restarts the silence stopwatch. Step only checks that stopwatch and
 * throws IOException once more than a second has passed without a status. The public properties
 * read the stored status under the same lock, and orientation applies the host-side calibration
 * offset.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valvalix.HardwareAPI.Runtime.Generated;

namespace Valvalix.HardwareAPI.Devices
{
    /// <summary>
    /// The wireless handle, through its dongle: its state follows the status messages the dongle
    /// sends by itself; a second without one counts as a lost link. The orientation offset that
    /// CalibrateOrientation sets is kept here, on the host.
    /// </summary>
    public class Handle : Device<HandleMessageBus>
    {
        private readonly object m_StateMutex = new object();
        private readonly Stopwatch m_SinceStatus = new Stopwatch();
        /// <summary>
        /// Starts as a status with an identity orientation (w = 1) and empty user data, so the
        /// properties give usable values before the first status arrives.
        /// </summary>
        private HandleStatusMessage m_Status = new HandleStatusMessage { orientationW = 1, userData = new byte[0] };
        (float x, float y, float z, float w) m_OrientationOffset = Orientation.identity;

        public Handle(string address, double targetFrequency = 100) : base(address, targetFrequency) { }

        (float x, float y, float z, float w) rawOrientation => (m_Status.orientationX, m_Status.orientationY, m_Status.orientationZ, m_Status.orientationW);

        /// <summary>
        /// The offset is applied on the left. After calibrating at raw (0, 0, 0.7071, 0.7071), the
        /// offset is (0, 0, -0.7071, 0.7071), and the product at that reading is (0, 0, 0, 1).
        /// </summary>
        public (float x, float y, float z, float w) orientation { get { lock (m_StateMutex) return Orientation.Multiply(m_OrientationOffset, rawOrientation); } }

        /// <summary>
        /// The handle is attached while its hall effect sensor reads 1.
        /// </summary>
        public bool isAttached { get { lock (m_StateMutex) return m_Status.hallEffectSensorLevel == 1; } }

        /// <summary>
        /// Wraps the status's own array rather than a copy; a null array becomes an empty one.
        /// </summary>
        public ReadOnlyArray<byte> userData { get { lock (m_StateMutex) return new ReadOnlyArray<byte>(m_Status.userData ?? new byte[0]); } }

        protected override void Open(Stream stream)
        {
            messageBus = new HandleMessageBus(stream, 100);
            var info = messageBus.SendDeviceWakeupRequest(disposeToken);
            deviceInfo = new DeviceInfo
            {
                id = info.deviceId,
                modelNumber = info.deviceModelNumber,
                hardwareVersion = info.deviceHardwareVersion,
                firmwareVersion = info.deviceFirmwareVersion,
            };
            extendedDeviceInfo = new ExtendedDeviceInfo
            {
                deviceId = messageBus.SendDeviceIdExtRequest(disposeToken).deviceId,
                firmwareVersionId = messageBus.SendFirmwareVersionExtRequest(disposeToken).firmwareVersionId,
            };
            // Restarting before subscribing gives the device a full second from the end of Open to
            // send its first status before Step times out.
            m_SinceStatus.Restart();
            messageBus.onReceiveHandleStatusMessage += OnStatus;
        }

        void OnStatus(HandleStatusMessage status)
        {
            // Drops statuses from other device ids; deviceInfo is already set in Open before this
            // handler is attached.
            if (status.deviceId != deviceInfo?.id) return;
            lock (m_StateMutex)
            {
                m_Status = status;
                m_SinceStatus.Restart();
            }
        }

        protected override void Step()
        {
            lock (m_StateMutex)
            {
                if (m_SinceStatus.Elapsed.TotalSeconds > 1)
                {
                    throw new IOException("Status timeout exceeded.");
                }
            }
        }

        /// <summary>
        /// Makes the current orientation the identity from here on.
        /// </summary>
        public void CalibrateOrientation(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            lock (m_StateMutex)
            {
                m_OrientationOffset = Orientation.Inverse(rawOrientation);
            }
        }

        public Task CalibrateOrientationAsync() => Task.Run(() => CalibrateOrientation(disposeToken));
    }
}
