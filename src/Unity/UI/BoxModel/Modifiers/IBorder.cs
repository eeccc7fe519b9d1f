using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Configures and decorates a region with adjustible borders.
	/// </summary>
    public interface IBorder {
		/// <summary>
		/// Width of the border drawn around the region.
		/// </summary>
		float thickness { get; set; }
	}

}
