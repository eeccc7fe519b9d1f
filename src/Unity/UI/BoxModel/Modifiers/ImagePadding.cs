/*
 * Padding stores a padding in pixels. ImagePadding hands it to the element data, where
 * ElementBuilder divides it by the texture size and shrinks the UV window by it.
 */
using UnityEngine;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Image Padding")]
  public abstract class Padding : Modifier, IPadding
  {
    [SerializeField]
    private RectOffset m_Padding = new RectOffset(0, 0, 0, 0);

    public RectOffset padding
    {
      get => m_Padding;
      set
      {
        m_Padding = value;
        m_Element.SetLayoutDirty();
        m_Element.SetVerticesDirty();
      }
    }
  }

  public class ImagePadding : Padding
  {
    public override void DoModify(ref ElementData elementData)
    {
      // Left, bottom, right and top take effect only when the element has an image.
      elementData.imagePadding = padding;
    }
  }
}
