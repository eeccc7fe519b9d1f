/*
 * Quaternion helpers on (x, y, z, w) tuples: Multiply is the Hamilton product, and Inverse divides
 * the conjugate by the squared norm.
 */
namespace Valvalix.HardwareAPI.Devices
{
    /// <summary>
    /// Quaternions as (x, y, z, w) tuples, for the orientation offset the host keeps.
    /// </summary>
    static class Orientation
    {
        public static readonly (float x, float y, float z, float w) identity = (0, 0, 0, 1);

        public static (float x, float y, float z, float w) Multiply((float x, float y, float z, float w) a, (float x, float y, float z, float w) b) => (
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static (float x, float y, float z, float w) Inverse((float x, float y, float z, float w) q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            // A zero quaternion has no inverse, so identity is returned instead of dividing by
            // zero; for a unit quaternion n is 1 and the inverse is the conjugate.
            return n == 0 ? identity : (-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }
    }
}
