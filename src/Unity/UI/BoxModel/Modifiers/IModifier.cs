using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
	/// <summary>
	/// This is the main interface which allows us to individually modify the properties
	/// and characteristics of an element, one property at at a time. We could create single
	/// intelligent widget element which sort-of had all of these properties, but we felt that
	/// breaking it up would not only make these objects much easier to reason about in testing
	/// but would also allow us to more easily compose them and articulate their characteristics.
	/// </summary>
	public interface IModifier {
		/// <summary>
		/// Element this modifier belongs to.
		/// </summary>
		Element element { get; }

		/// <summary>
		/// Passed by ref because ElementData is a struct; changes made to a copy would be lost.
		/// Each modifier should change only its own property so modifiers compose.
		/// </summary>
		void Modify(ref ElementData elementData);
	}

}
