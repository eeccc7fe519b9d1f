using System.Threading.Tasks;
using Valvalix.HardwareAPI.Devices;
using UnityEngine;

namespace Valvalix.HardwareAPI.Unity
{
    /// <summary>
    /// Runs a force calculation in an Inverse3's control loop: the device at deviceAddress is
    /// opened when Run is first called, and each pass of its loop applies the force computed from
    /// the cursor's position and velocity. The calibration offset of its orientation is kept here.
    /// </summary>
    public class HapticThread : MonoBehaviour, IFrameRateProvider
    {
        public enum SimulationStatus { Stopped, Running, Paused }

        [SerializeField] private string m_DeviceAddress;
        [SerializeField] private float m_TargetFrequency = 1000;

        private readonly object m_DataMutex = new object();
        private Inverse3 m_Device;
        private Inverse3.CursorControlDelegate m_Control;
        private object m_AdditionalData;
        private Task<(float x, float y, float z, float w)> m_OrientationQuery;
        private Quaternion m_Orientation = Quaternion.identity;
        private Quaternion m_OrientationOffset = Quaternion.identity;

        public string deviceAddress { get => m_DeviceAddress; set => m_DeviceAddress = value; }

        public SimulationStatus simulationStatus { get; private set; }

        public Vector3 position => m_Device?.cursorPosition.AsVector3() ?? Vector3.zero;

        public Vector3 velocity => m_Device?.cursorVelocity.AsVector3() ?? Vector3.zero;

        /// <summary>
        /// The orientation last read by QueryOrientation, with the calibration offset applied.
        /// </summary>
        public Quaternion orientation => m_OrientationOffset * m_Orientation;

        /// <summary>
        /// The angle and velocity of joint <paramref name="index"/>.
        /// </summary>
        public (float angle, float velocity) this[int index]
        {
            get
            {
                if (m_Device == null) return default;
                var joint = m_Device.joints[index];
                return (joint.angle, joint.velocity);
            }
        }

        public int deviceId => m_Device?.deviceInfo?.id ?? 0;

        public int targetFrequency => Mathf.RoundToInt(m_TargetFrequency);

        public int actualFrequency => Mathf.RoundToInt((float)(m_Device?.controlLoop.actualFrequency ?? 0));

        public void Run(ForceCalculation1 forceCalculation) =>
            Run((in (float x, float y, float z) p, in (float x, float y, float z) v) => forceCalculation(p.AsVector3()).AsTuple());

        public void Run<T>(ForceCalculation2<T> forceCalculation, T additionalData) where T : struct
        {
            SetAdditionalData(ref additionalData);
            Run((in (float x, float y, float z) p, in (float x, float y, float z) v) =>
            {
                T data;
                lock (m_DataMutex) data = (T)m_AdditionalData;
                return forceCalculation(p.AsVector3(), v.AsVector3(), data).AsTuple();
            });
        }

        /// <summary>
        /// Hands the force calculation new data; it sees it from its next call on.
        /// </summary>
        public void SetAdditionalData<T>(ref T additionalData) where T : struct
        {
            lock (m_DataMutex) m_AdditionalData = additionalData;
        }

        void Run(Inverse3.CursorControlDelegate control)
        {
            m_Control = control;
            if (m_Device == null) m_Device = new Inverse3(m_DeviceAddress, m_TargetFrequency);
            m_Device.BeginCursorForceControl(m_Control);
            simulationStatus = SimulationStatus.Running;
        }

        /// <summary>
        /// Stops the loop and lets go of the device; nothing happens when it is not running.
        /// </summary>
        public void Pause()
        {
            if (simulationStatus != SimulationStatus.Running) return;
            m_Device?.Dispose();
            m_Device = null;
            simulationStatus = SimulationStatus.Paused;
        }

        /// <summary>
        /// Opens the device again and goes on with the same force calculation; nothing happens
        /// when it is not paused.
        /// </summary>
        public void Resume()
        {
            if (simulationStatus != SimulationStatus.Paused) return;
            Run(m_Control);
        }

        /// <summary>
        /// Asks the device for its orientation without waiting; the answer is taken up in a later
        /// call.
        /// </summary>
        public void QueryOrientation()
        {
            if (m_OrientationQuery != null && m_OrientationQuery.IsCompleted)
            {
                if (m_OrientationQuery.Status == TaskStatus.RanToCompletion)
                {
                    m_Orientation = m_OrientationQuery.Result.AsQuaternion();
                }
                m_OrientationQuery = null;
            }
            if (m_OrientationQuery == null && m_Device != null && m_Device.status == Device.Status.Online)
            {
                m_OrientationQuery = m_Device.QueryOrientationAsync();
            }
        }

        /// <summary>
        /// Makes the current orientation the identity from here on.
        /// </summary>
        public void CalibrateOrientation()
        {
            m_OrientationOffset = Quaternion.Inverse(m_Orientation);
        }

        void OnDestroy()
        {
            m_Device?.Dispose();
            m_Device = null;
        }
    }
}
