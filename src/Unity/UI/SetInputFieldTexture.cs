/*
 * One frame after start, gives an InputField's caret child, looked up by the field's name plus "
 * Input Caret", the default UI material with a white texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{

public class SetInputFieldTexture : UIBehaviour
{
	[SerializeField]
	private InputField m_InputField;

	private IEnumerator Start()
	{
		yield return null;

		if (m_InputField == null)
		{
			m_InputField = GetComponent<InputField>();
		}

		if (m_InputField != null)
		{
			var rend = m_InputField.transform.Find(m_InputField.transform.name + " Input Caret").GetComponent<CanvasRenderer>();
			rend.SetMaterial(Graphic.defaultGraphicMaterial, Texture2D.whiteTexture);
		}
	}
}

}
