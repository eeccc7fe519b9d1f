/*
 * Raises onDoubleClick when a second pointer click on this object comes within delay seconds of
 * the previous one, measured in unscaled real time so a paused timescale does not affect it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Valvalix.Unity.UI
{
    [DisallowMultipleComponent]
    public class DoubleClick : UIBehaviour, IPointerClickHandler
    {
        public float delay = 0.5f;

        [Space, SerializeField]
        private UnityEvent m_OnDoubleClick = new UnityEvent();
        public UnityEvent onDoubleClick { get { return m_OnDoubleClick; } }

        private double m_LastClickTime;
        private int m_ClickCounter;
        public void OnPointerClick(PointerEventData eventData)
        {
            double time = Time.realtimeSinceStartupAsDouble;
            // Clicks at 0.0 s and 0.3 s with a delay of 0.5 raise the counter to 2 within the
            // window, so the event fires and the counter resets. A third click makes the count 1,
            // so it cannot fire on its own.
            if (++m_ClickCounter > 1 && time - m_LastClickTime <= delay)
            {
                // A failing listener is logged rather than thrown, so the counter reset, the time
                // update and Use still run.
                try
                {
                    m_OnDoubleClick.Invoke();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }

                m_ClickCounter = 0;
            }
            m_LastClickTime = time;

            eventData.Use();
        }
    }
}
