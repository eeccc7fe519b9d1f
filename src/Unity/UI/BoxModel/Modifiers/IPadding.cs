using System.Linq;
using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
    /// <summary>
    /// The RectOffset structure defines a rectangle offset by a certain value, in this case
    /// we pad the content either internally or externally. The distance of the padding is
    /// measured from bountary edge of the object to its body.
    /// </summary>
    public interface IPadding {
        /// <summary>
        /// Distance from the object's boundary edge to its body, one value per side.
        /// </summary>
        RectOffset padding { get; set; }
    }

}
