/*
 * Serves a HapticThread's joint angles and position to a NodeTreeVisualizer as its data provider,
 * and copies the thread's orientation onto the visualizer and a rig transform. Start can run the
 * thread with a callback that maps every position to zero, then registers this provider with the
 * visualizer. While the thread reports Running, Update raises onModified each frame, copies the
 * orientation and then calls QueryOrientation.
 */
using Valvalix.Models.Physical;
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;
using UnityEngine;
using UnityEngine.Events;
using HapticThread = Valvalix.HardwareAPI.Unity.HapticThread;

namespace Valvalix.DeviceDashboard
{
    public class HapticThreadDataProvider : MonoBehaviour, IDataProvider
    {
        [SerializeField]
        private NodeTreeVisualizer m_Visualizer;

        [SerializeField]
        private HapticThread m_HapticThread;

        [SerializeField, Indent()]
        bool m_RunOnStart;

        public Transform deviceRig;

        [Space]
        [SerializeField]
        UnityEvent m_OnModified = new UnityEvent();

        public UnityEvent onModified => m_OnModified;

        public HapticThread hapticThread => m_HapticThread;

        /// <summary>
        /// Only float values grouped under Angle or Length with index 0 to 2 succeed. For example,
        /// TryGetValue&lt;Angle, float&gt;(1, out v) reads m_HapticThread[1].angle, while index 3
        /// or a double TValue returns false with default.
        /// </summary>
        public bool TryGetValue<TGroup, TValue>(int index, out TValue value)
        {
            if (m_HapticThread == null)
            {
                value = default;
                return false;
            }
            else if (typeof(TGroup) == typeof(Angle) && typeof(TValue) == typeof(float) && index > -1 && index < 3)
            {
                // Casting through object lets a float become the generic TValue; the typeof checks
                // above make the cast valid.
                value = (TValue)(object)m_HapticThread[index].angle;
                return true;
            }
            else if (typeof(TGroup) == typeof(Length) && typeof(TValue) == typeof(float) && index > -1 && index < 3)
            {
                value = (TValue)(object)m_HapticThread.position[index];
                return true;
            }
            else
            {
                value = default;
                return false;
            }
        }

        /// <summary>
        /// Start runs only the thread that is set at that time, so a source set later is not
        /// started here.
        /// </summary>
        public void SetSource(HapticThread hapticThread)
        {
            m_HapticThread = hapticThread;
        }

        void Start()
        {
            // If the haptic thread service has been linked, run the simulation.
            if (m_HapticThread != null && m_RunOnStart)
            {
                m_HapticThread.Run((in Vector3 p) =>
                {
                    return Vector3.zero;
                });
            }

            // Registration happens even with no thread linked, in which case every TryGetValue
            // returns false.
            m_Visualizer.SetDataProvider(this);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_HapticThread != null && m_HapticThread.simulationStatus == HapticThread.SimulationStatus.Running)
            {
                m_OnModified.Invoke();
                m_Visualizer.orientation = m_HapticThread.orientation;
                deviceRig.localRotation = m_HapticThread.orientation;
                // The orientation is read before this query is issued within the frame.
                m_HapticThread.QueryOrientation();
            }
        }
    }
}
