/*
 * Draws a RawImage-based quad whose geometry comes from a separate builder working on an
 * ElementData record. The Modifier components listed on this object adjust that record first, and
 * the list changes only when CheckForModifiers runs.
 */
namespace Valvalix.Unity.UI.BoxModel
{

	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;
	using UnityEngine.UI;

	using Valvalix.Unity.UI.BoxModel.Modifiers;

	[AddComponentMenu("UI/Element")]
	public class Element : RawImage
	{

		public ScaleMode scaleMode => m_ScaleMode;

		[SerializeField]
		[EnumSubset(ScaleMode.ScaleAndCrop, ScaleMode.StretchToFill)]
		private ScaleMode m_ScaleMode = ScaleMode.ScaleAndCrop;

		[SerializeField]
		private List<Modifier> m_Modifiers = new List<Modifier>();

		private readonly ElementBuilder m_Builder = new ElementBuilder();

		public void CheckForModifiers()
		{
			m_Modifiers.Clear();
			// Refills the list with every Modifier on this GameObject, in component order.
			GetComponents(m_Modifiers);
		}
		public TModifier GetModifier<TModifier>() where TModifier : Modifier
		{
			return
			(
				from m in m_Modifiers
				where m is TModifier
				select m
			)
				.FirstOrDefault() as TModifier;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			ElementData data = default;
			data.vRect = GetPixelAdjustedRect();
			data.uvRect = uvRect;
			data.color = color;
			data.image = mainTexture;
			data.imageScaleMode = m_ScaleMode;
			data.imagePadding = new RectOffset();
			data.imageZoom = 1f;
			// Modifiers run in list order, and each one sees the changes made by the modifiers
			// before it; null entries are skipped.
			foreach (var modifier in m_Modifiers)
			{
				modifier?.Modify(ref data);
			}
			m_Builder.PopulateMesh(vh, data);
		}
	}
}
