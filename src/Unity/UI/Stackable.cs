/*
 * Brings its object in front of its siblings on pointer down by making it the last sibling, which
 * draws last.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI
{
[DisallowMultipleComponent]
public class Stackable : UIBehaviour, IStackable, IPointerDownHandler
{
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		BringToTop();
	}

	public void BringToTop()
	{
		transform.SetAsLastSibling();
	}
}

}
