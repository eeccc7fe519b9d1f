using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Configures the direction a given elements corner counters along.
	/// </summary>
	public enum Concavity {
		/// <summary>
		/// None keeps the corner convex; X or Y picks the axis it curves along.
		/// </summary>
		None = 0, X = 1, Y = 2
	}

}
