using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Articulate how we integrate the element border, outside, inside,
	/// or around it e.g supporting outter glows and inner materials, etc.
	/// </summary>
	public enum BorderPosition {
		/// <summary>
		/// Whether the border lies inside, outside, or straddles the element edge.
		/// </summary>
		Inside, Outside, Split
	}

}
