/*
 * Carries the min, preferred and max sizes for both axes, plus an ignore flag. Each size property
 * packs one kind into a Vector2, with width as x and height as y.
 */
using UnityEngine;

namespace Valvalix.Unity.UI
{
  public struct LayoutInput
  {
    public float minWidth;
    public float maxWidth;
    public float preferredWidth;
    public float minHeight;
    public float maxHeight;
    public float preferredHeight;
    public bool ignoreLayout;

    public Vector2 minSize
    {
      get { return new Vector2(minWidth, minHeight); }
    }

    public Vector2 maxSize
    {
      get { return new Vector2(maxWidth, maxHeight); }
    }

    public Vector2 preferredSize
    {
      get { return new Vector2(preferredWidth, preferredHeight); }
    }

    /// <summary>
    /// The arguments run min, preferred, max for each axis, which differs from the field order. So
    /// new LayoutInput(0, 50, 100, ...) sets preferredWidth to 50 and maxWidth to 100.
    /// </summary>
    public LayoutInput(float minWidth, float preferredWidth, float maxWidth, float minHeight, float preferredHeight, float maxHeight, bool ignoreLayout)
    {
      this.minWidth        = minWidth;
      this.preferredWidth  = preferredWidth;
      this.maxWidth        = maxWidth;

      this.minHeight       = minHeight;
      this.preferredHeight = preferredHeight;
      this.maxHeight       = maxHeight;

      this.ignoreLayout    = ignoreLayout;
    }
  }
}
