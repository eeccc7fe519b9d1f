/*
 * Runs the attached HapticThread with a callback that takes position, velocity and a
 * SynchronizedData value. Start passes the initial data, and Update hands the thread a fresh value
 * every frame through SetAdditionalData.
 */
using UnityEngine;

namespace Valvalix.HardwareAPI.Unity.Samples.SynchronizedForceFeedbackLoop
{
    [RequireComponent(typeof(HapticThread))]
    public partial class SynchronizedForceFeedbackLoop : MonoBehaviour
    {
        private HapticThread m_HapticThread;

        private void Start()
        {
            m_HapticThread = GetComponent<HapticThread>();
            SynchronizedData synchronizedData = GetSynchronizedData();
            m_HapticThread.Run(ForceCalculation, synchronizedData);
        }

        private void Update()
        {
            SynchronizedData synchronizedData = GetSynchronizedData();
            m_HapticThread.SetAdditionalData(ref synchronizedData);
        }

        private SynchronizedData GetSynchronizedData()
        {
            SynchronizedData synchronizedData = default;
            return synchronizedData;
        }

        /// <summary>
        /// Static, so it can reach only its inputs and not this component's fields.
        /// </summary>
        private static Vector3 ForceCalculation(
            in Vector3 position,
            in Vector3 velocity,
            in SynchronizedData synchronizedData)
        {
            return Vector3.zero;
        }
    }
}
