/*
 * Widens the gaps between the characters of a sibling Text by moving each character's vertices
 * along x. Each moved character gains spacing percent of the font size times its index within the
 * line. Each line is then pulled back according to the horizontal alignment, so the extra width
 * spreads to the right, evenly, or to the left. The vertex stream is walked as six vertices per
 * character, line by line, with the text split on '\n'.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
	/// <summary>
	/// Create more space between letters
	/// </summary>
	[AddComponentMenu("UI/Effects/Extensions/Letter Spacing")]
	public class LetterSpacing : BaseMeshEffect
	{
		[SerializeField]
		private float m_Spacing;

		protected LetterSpacing()
		{ }

		public float spacing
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

			Text t = GetComponent<Text>();
			if (t == null)
			{
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			string[] lines = t.text.Split('\n');

			Vector3 pos;
			// Spacing is a percentage of the font size: a spacing of 10 at font size 20 moves each
			// character 2 units further than the one before.
			float letterOffset = spacing * t.fontSize / 100f;
			float alignOffset = 0f;

			int vertCounter = 0;

			TextAnchor align = t.alignment;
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
				// For a 5-character centred line with letterOffset 2, offset is (5-1)*2*0.5 = 4,
				// so shifts run from -4 to +4.
				float offset = (line.Length - 1) * letterOffset * alignOffset;

				for (int i = 0; i < line.Length; i++)
				{
					// Each character is two triangles, six consecutive vertices, in the stream.
					int startIndex = vertCounter * 6;
					int end0 = vertCounter * 6 + 1;
					int end1 = vertCounter * 6 + 2;
					int start1 = vertCounter * 6 + 3;
					int start2 = vertCounter * 6 + 4;
					int end = vertCounter * 6 + 5;


					// Returning here skips the write-back below, so the mesh keeps its unmodified
					// vertices.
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

					pos = new Vector3(letterOffset * i - offset, 0, 0);
					s.position += pos;

					e0.position += pos;
					e1.position += pos;

					s1.position += pos;
					s2.position += pos;

					e.position += pos;

					verts[startIndex] = s;

					verts[end0] = e0;
					verts[end1] = e1;

					verts[start1] = s1;
					verts[start2] = s2;

					verts[end] = e;

					vertCounter++;
				}
				// Skips one six-vertex group at each line break, so the stream is read as holding
				// a group for each '\n'.
				vertCounter++;
			}

			// The whole mesh is replaced with the edited triangle stream.
			vh.Clear();

			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
