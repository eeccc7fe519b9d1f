/*
 * A corner modifier that cuts each corner with a straight chamfer. It writes the radii the same
 * way RoundedCorners does, but sets every vertex count to 0, so ElementBuilder's arcs keep only
 * their two end points.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Cut Corners")]
  public class CutCorners : CornerModifier, ILayoutElement
  {
    public override void DoModify(ref ElementData elementData)
    {
      if (m_Parent == null)
      {
        // Relative radii scale by the shorter side of the pixel-adjusted rect, so 0.25 on a 200 by
        // 100 rect gives 25.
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

        elementData.lowerLeftCornerVertices = 0;
        elementData.upperLeftCornerVertices = 0;
        elementData.upperRightCornerVertices = 0;
        elementData.lowerRightCornerVertices = 0;
      }
      else
      {
        m_Parent.Modify(ref elementData);
      }
    }
  }
}
