/*
 * Starts the attached HapticThread on Start with a force callback that ignores the position and
 * always returns zero.
 */
using UnityEngine;

namespace Valvalix.HardwareAPI.Unity.Samples.SimpleForceFeedbackLoop
{
    [RequireComponent(typeof(HapticThread))]
    public class SimpleForceFeedbackLoop : MonoBehaviour
    {
        private HapticThread m_HapticThread;

        private void Start()
        {
            m_HapticThread = GetComponent<HapticThread>();
            m_HapticThread.Run(ForceCalculation);
        }

        private Vector3 ForceCalculation(in Vector3 position)
        {
            return Vector3.zero;
        }
    }
}
