/*
 * Converts float tuples into Unity Vector3 and Quaternion values, and a Vector3 back into a tuple.
 */
using UnityEngine;

namespace Valvalix.HardwareAPI.Unity
{
    internal static class TypeExtensions
    {
        public static Vector3 AsVector3(this (float x, float y, float z) tuple)
        {
            return new Vector3(tuple.x, tuple.y, tuple.z);
        }
        
        public static (float x, float y, float z) AsTuple(this Vector3 vector3)
        {
            return (vector3.x, vector3.y, vector3.z);
        }

        /// <summary>
        /// Passes x, y, z, w unchanged to the Quaternion constructor, so no normalization is
        /// applied.
        /// </summary>
        public static Quaternion AsQuaternion(this (float x, float y, float z, float w) tuple)
        {
            return new Quaternion(tuple.x, tuple.y, tuple.z, tuple.w);
        }
    }
}
