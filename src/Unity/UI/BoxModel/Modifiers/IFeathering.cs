using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Allows us to soften the edges of an element by a configurable amount.
	/// </summary>
    public interface IFeathering {
		/// <summary>
		/// How far the element's edges are softened.
		/// </summary>
		float amount { get; set; }
	}

}
