using UnityEngine;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI
{
    /// <summary>
    /// Marks the RectTransform that the ResizeHandles below it resize, and lets a Window know it
    /// can be resized.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Resizable : UIBehaviour
    {
    }
}
