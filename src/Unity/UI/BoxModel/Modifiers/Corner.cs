using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Allows us to identify a particular corner easily,
	/// as opposed to just using a group of flags.
	/// </summary>
	public enum Corner {
        /// <summary>
        /// Single-bit values, so corners can also be combined bitwise, e.g. UpperLeft | LowerLeft
        /// gives 0x6.
        /// </summary>
        UpperRight = 0x1,
        UpperLeft = 0x2,
        LowerLeft = 0x4,
        LowerRight = 0x8
    }

}
