using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// Allows us to configure the precise radius of each corner individually
	/// </summary>
    public interface ICorners {
		/// <summary>
		/// Each corner radius is set independently of the other three.
		/// </summary>
		float upperLeftRadius { get; set; }
		float upperRightRadius { get; set; }
		float lowerLeftRadius { get; set; }
		float lowerRightRadius { get; set; }
	}

}
