/*
 * Turns single-axis angles into local rotations: each mapping names a transform, one axis, a sign
 * flip and a neutral angle, and setting its value at once rewrites that transform's whole local
 * rotation.
 */
using System;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/Angle Mapper")]
    public class AngleMapper : MonoBehaviour
    {
        [Serializable]
        public struct AngleMapping
        {
            public Transform transform;
            public bool invert;
            public Axis axis;
            public float neutral;
            
            [SerializeField] private float m_Value;
            
            public float value
            {
                get => m_Value;
                set
                {
                    m_Value = value;
                    Apply();
                }
            }

            public void Apply()
            {
                int axisIndex = (int)axis;
                var applicationEulerAngles = Vector3.zero;
                
                // Axis values outside 0 to 2 leave the transform untouched. The other two Euler
                // components stay zero, so axis Y with invert set and a value of 30 gives Euler
                // (0, -30, 0) and drops any earlier X or Z turn.
                if (axisIndex >= 0 && axisIndex <= 2)
                {
                    applicationEulerAngles[axisIndex] = invert ? -m_Value : m_Value;
                    if(transform != null)
                    {
                        transform.localRotation = Quaternion.Euler(applicationEulerAngles);
                    }
                }
            }

            public void ResetToNeutral()
            {
                value = neutral;
            }
        }

        public enum Axis
        {
            X,
            Y,
            Z
        }

        public AngleMapping[] mappings = new AngleMapping[0];
    }
}
