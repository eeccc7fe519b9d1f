using UnityEngine;
using Valvalix.Models.Physical;

namespace Valvalix
{
    public static class Length2Extensions
    {
        /// <summary>
        /// The two lengths as a vector, each in <paramref name="unit"/>.
        /// </summary>
        public static Vector2 AsVector2(this Length2 length, LengthUnit unit) => new Vector2((float)length.x.As(unit), (float)length.y.As(unit));
    }
}
