/*
 * Lays the characters of the required Text out at a fixed pitch, whatever each glyph's own width.
 * It rebuilds every character's x position from a running cursor whose starting point depends on
 * the line length, the alignment and the RectTransform width. With useHalfCharWidth on, glyphs
 * narrower than halfCharWidth take half a pitch. Awake caches the Text and RectTransform that
 * ModifyMesh reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
	/// <summary>
	/// Normalized char spacing
	/// </summary>
	[AddComponentMenu("UI/Effects/Extensions/Mono Spacing")]
	[RequireComponent(typeof(Text))]
	[RequireComponent(typeof(RectTransform))]
	public class MonoSpacing : BaseMeshEffect
	{
		[SerializeField]
		private float m_Spacing;

		public bool useHalfCharWidth;
		/// <summary>
		/// Threshold compared against each glyph quad's width in mesh units.
		/// </summary>
		public float halfCharWidth = 1;

		private RectTransform m_RectTransform;
		private Text m_Text;


		protected MonoSpacing()
		{ }

		protected override void Awake()
		{
			m_Text = GetComponent<Text>();

			if (m_Text == null)
			{
				Debug.LogWarning("MonoSpacing: Missing Text component");
				return;
			}

			m_RectTransform = m_Text.GetComponent<RectTransform>();
		}

		public float Spacing
		{
			get
			{
				return m_Spacing;
			}
			set
			{
				if (m_Spacing == value)
					return;
				m_Spacing = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);

			string[] lines = m_Text.text.Split('\n');

			// The pitch is Spacing percent of the font size, for example Spacing 50 at size 20
			// gives 10 units.
			float letterOffset = Spacing * m_Text.fontSize / 100f;
			float alignOffset = 0f;

			int vertCounter = 0;

			TextAnchor align = m_Text.alignment;
			switch (align)
			{
				case TextAnchor.UpperLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.LowerLeft:
					alignOffset = 0f;
					break;
				case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
					alignOffset = 0.5f;
					break;
				case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
					alignOffset = 1f;
					break;
			}

			for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
			{
				string line = lines[lineIndex];

				//  Where pos.x = 0 is middle of the container (:
				float pos_x = -((line.Length - 1) * letterOffset * alignOffset - (alignOffset - 0.5f) * m_RectTransform.rect.width) + letterOffset / 2 * (1 - alignOffset * 2);


				for (int i = 0; i < line.Length; i++)
				{
					// Six vertices per character: 0, 4 and 5 are moved to the left edge and 1, 2
					// and 3 to the right edge.
					int startIndex = vertCounter * 6;
					int end0 = vertCounter * 6 + 1;
					int end1 = vertCounter * 6 + 2;
					int start1 = vertCounter * 6 + 3;
					int start2 = vertCounter * 6 + 4;
					int end = vertCounter * 6 + 5;

					// Returning here skips the write-back, leaving the mesh unmodified.
					if (end > verts.Count - 1)
					{
						return;
					}

					UIVertex s = verts[startIndex];

					UIVertex e0 = verts[end0];
					UIVertex e1 = verts[end1];

					UIVertex s1 = verts[start1];
					UIVertex s2 = verts[start2];

					UIVertex e = verts[end];

					// The glyph's width is measured from vertex 0 to vertex 1.
					float char_Width = (e0.position - s.position).x;

					bool shift = useHalfCharWidth && char_Width < halfCharWidth;

					// A narrow glyph is pulled left by a quarter pitch and, further down, advances
					// the cursor only half a pitch. The line's starting cursor still assumes a
					// full pitch for every character.
					float halfSpace = shift ? -letterOffset / 4 : 0;

					// Subtracting the old x replaces it, centring the glyph on pos_x plus any
					// half-width shift.
					s.position += new Vector3(-s.position.x + pos_x + (0f - 0.5f) * char_Width + (halfSpace), 0, 0);

					e0.position += new Vector3(-e0.position.x + pos_x + (1f - 0.5f) * char_Width + (halfSpace), 0, 0);
					e1.position += new Vector3(-e1.position.x + pos_x + (1f - 0.5f) * char_Width + (halfSpace), 0, 0);

					s1.position += new Vector3(-s1.position.x + pos_x + (1f - 0.5f) * char_Width + (halfSpace), 0, 0);
					s2.position += new Vector3(-s2.position.x + pos_x + (0f - 0.5f) * char_Width + (halfSpace), 0, 0);

					e.position += new Vector3(-e.position.x + pos_x + (0f - 0.5f) * char_Width + (halfSpace), 0, 0);

					if (shift)
					{
						pos_x += letterOffset / 2;
					}
					else
					{
						pos_x += letterOffset;
					}


					verts[startIndex] = s;

					verts[end0] = e0;
					verts[end1] = e1;

					verts[start1] = s1;
					verts[start2] = s2;

					verts[end] = e;

					vertCounter++;
				}
				// Skips the six-vertex group counted for each line break.
				vertCounter++;
			}

			vh.Clear();

			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
