/*
 * Describes a dashed or dotted line pattern and builds a matching one-pixel-high texture. The
 * texture has dashWidth white pixels followed by gapWidth clear ones, for example dash 3 and gap 1
 * give white, white, white, clear. It uses point filtering and repeat wrapping, so a stretched UV
 * tiles sharp dashes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.UI
{
	[System.Serializable]
	public struct LinePattern
	{
		public bool dotted;
		public int dashWidth;
		public int gapWidth;
		public float scale;
		public float offset;

		public static LinePattern Solid()
		{
			return new LinePattern { dotted = false, scale = 1, offset = 0, dashWidth = 2, gapWidth = 2 };
		}
		public static LinePattern Dotted(int size = 2)
		{
			return new LinePattern { dotted = true, scale = 1, offset = 0, dashWidth = size, gapWidth = size };
		}
		/// <summary>
		/// Textures are cached by dash and gap width only, so dotted, scale and offset never change
		/// the texture returned. Entries are only ever added.
		/// </summary>
		static Dictionary<(int, int), Texture2D> s_TextureLookup = new Dictionary<(int, int), Texture2D>();

		public static Texture2D GetTexture(LinePattern pattern)
		{
			var key = (pattern.dashWidth, pattern.gapWidth);
			if (s_TextureLookup.TryGetValue(key, out var tex)) {
				return tex;
			}

			var period = pattern.dashWidth + pattern.gapWidth;
			tex = new Texture2D(period, 1);
			for (int i = 0; i < period; ++i) {
				tex.SetPixel(i, 0, i < pattern.dashWidth ? Color.white : Color.clear);
			}
			tex.filterMode = FilterMode.Point;
			tex.wrapMode = TextureWrapMode.Repeat;
			tex.Apply();
			// DontSave keeps the generated texture out of saved scenes and assets.
			tex.hideFlags = HideFlags.DontSave;
			s_TextureLookup.Add(key, tex);
			return tex;
		}
	}
}
