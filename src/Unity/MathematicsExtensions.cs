/*
 * Converts Vector2 to double2 and back; the way back casts each double down to float.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Valvalix.Unity
{
    public static class MathematicsExtensions
    {
        public static double2 AsDouble2(this Vector2 vector) => new double2(vector.x, vector.y);

        public static Vector2 AsVector2(this double2 vector) => new Vector2((float)vector.x, (float)vector.y);
    }
}
