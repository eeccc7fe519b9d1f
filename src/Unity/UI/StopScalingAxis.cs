using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI
{
	/// <summary>
	/// This enum allows us to stop zooming an image along a given path,
	/// so if you need to limit the enforecement of changes on width
	/// or length, this can come in handy.
	/// </summary>
	public enum StopScalingAxis {
		/// <summary>
		/// Values are explicit, so reordering members does not change existing stored selections.
		/// </summary>
		Mix = 0, Min = 1, Max = 2, X = 3, Y = 4,
	}

}
