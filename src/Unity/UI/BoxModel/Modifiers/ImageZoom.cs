/*
 * Zoom keeps a factor of at least 1 when it is set through its property. ImageZoom copies it to
 * the element data, where ElementBuilder divides the UV window by it about the window's centre.
 */
using UnityEngine;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Image Zoom")]
  public abstract class Zoom : Modifier, IZoom
  {
    [SerializeField]
    private float m_Factor = 1f;

    public float factor
    {
      get => m_Factor;
      set
      {
        // The clamp means the setter can only magnify: a factor of 2 shows half the texture's
        // width and height.
        m_Factor = Mathf.Max(value, 1);
        m_Element.SetLayoutDirty();
        m_Element.SetVerticesDirty();
      }
    }
  }

  public class ImageZoom : Zoom, IZoom
  {
    public override void DoModify(ref ElementData elementData)
    {
      elementData.imageZoom = factor;
    }
  }
}
