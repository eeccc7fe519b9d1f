using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI
{
	/// <summary>
	/// Identifies which of the minimum, maximum or preferred layout
	/// inputs of an element is meant.
	/// </summary>
	public enum LayoutInputType {
		/// <summary>
		/// Explicit values keep stored or serialized selections stable if members are reordered.
		/// </summary>
		Min = 0,
		Max = 1,
		Preferred = 2,
	}

}
