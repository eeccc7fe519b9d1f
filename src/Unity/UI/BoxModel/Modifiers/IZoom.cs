using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// This interface allows us to scale the internal image up or down within the content
	/// of the component without scaling the component itself. THIS IS IMPORTANT.
	/// Scrolling withn the content or zooming the image should have NO IMPACT on the layout
	/// or size of the component itself.
	/// </summary>
	public interface IZoom {
		/// <summary>
		/// Scales only the image inside the content; the component's layout and size must stay
		/// unchanged.
		/// </summary>
		float factor { get; set; }
	}

}
