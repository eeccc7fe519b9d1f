using UnityEngine;
using UnityEngine.UI;
using Valvalix.Unity.UI.BoxModel.Modifiers;



namespace Valvalix.Unity.UI.BoxModel
{
	/// <summary>
	/// This class presents the core graphical characteristics
	/// of any element within our user-interface. It does not
	/// make assumptions about its shape or anything other than
	/// needed properties to draw the region, this could be extended
	/// to better support text and strings, but at this time, we are
	/// only "drawing" controls, panels, shapes, and windows.
	/// </summary>
	public struct ElementData {

		/// <summary>
		/// Region the element covers when drawn.
		/// </summary>
		public Rect vRect;
		/// <summary>
		/// Texture coordinates sampled for the image.
		/// </summary>
		public Rect uvRect;
		public Color color;

		/// <summary>
		/// When hollow, only a border of the given thickness is drawn.
		/// </summary>
		public bool hollow;
		public float thickness;

		/// <summary>
		/// Each corner carries its own radius, vertex count and concavity; a higher vertex count
		/// gives a smoother curve.
		/// </summary>
		public float upperLeftCornerRadius;
		public int upperLeftCornerVertices;
		public Concavity upperLeftCornerConcavity;

		public float upperRightCornerRadius;
		public int upperRightCornerVertices;
		public Concavity upperRightCornerConcavity;

		public float lowerLeftCornerRadius;
		public int lowerLeftCornerVertices;
		public Concavity lowerLeftCornerConcavity;

		public float lowerRightCornerRadius;
		public int lowerRightCornerVertices;
		public Concavity lowerRightCornerConcavity;

		/// <summary>
		/// Image drawn inside the region, inset by imagePadding and scaled by imageZoom.
		/// </summary>
		public Texture image;
		public ScaleMode imageScaleMode;
		public RectOffset imagePadding;
		public float imageZoom;

		/// <summary>
		/// Feathering softens edges by featherAmount when enabled.
		/// </summary>
		public bool featered;
		public float featherAmount;
	}


}
