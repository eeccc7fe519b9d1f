/*
 * A corner modifier that writes its four radii and per-corner vertex counts into the element data,
 * giving ElementBuilder a curved arc at each corner. With a parent set, it lets that parent's
 * Modify run instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Rounded Corners")]
  public class RoundedCorners : VariableCornerModifier, ILayoutElement
  {
    public override void DoModify(ref ElementData elementData)
    {
      if (m_Parent == null)
      {
        // Relative radii scale by the shorter side of the pixel-adjusted rect. For example, 0.5 on
        // a 200 by 120 rect gives 60, which rounds the short sides completely.
        if (m_Relative)
        {
          var pixelRect = element.GetPixelAdjustedRect();
          var m = Mathf.Min(pixelRect.width, pixelRect.height);
          elementData.lowerLeftCornerRadius = m_LowerLeftRadius * m;

          elementData.upperLeftCornerRadius = m_UpperLeftRadius * m;

          elementData.upperRightCornerRadius = m_UpperRightRadius * m;

          elementData.lowerRightCornerRadius = m_LowerRightRadius * m;
        }
        else
        {
          elementData.lowerLeftCornerRadius = m_LowerLeftRadius;
          elementData.upperLeftCornerRadius = m_UpperLeftRadius;
          elementData.upperRightCornerRadius = m_UpperRightRadius;
          elementData.lowerRightCornerRadius = m_LowerRightRadius;
        }

        // The counts are copied unchanged; ElementBuilder emits count + 2 points per arc.
        elementData.lowerLeftCornerVertices = m_LowerLeftVertices;
        elementData.upperLeftCornerVertices = m_UpperLeftVertices;
        elementData.upperRightCornerVertices = m_UpperRightVertices;
        elementData.lowerRightCornerVertices = m_LowerRightVertices;
      }
      else
      {
        m_Parent.Modify(ref elementData);
      }
    }
  }
}
