/*
 * A modifier component that makes the element a ring of a set thickness and reports room for that
 * thickness to layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Border")]
  public class Border : Modifier, ILayoutElement, IBorder
  {
    [SerializeField]
    [Tooltip("Thickness of the border.")]
    private float m_Thickness = 2f;

    /// <summary>
    /// Setting it marks both mesh and layout dirty, so the ring and its reported size both update.
    /// The value is not clamped.
    /// </summary>
    public float thickness
    {
      get => m_Thickness;
      set
      {
        m_Thickness = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    #region Layout

    float ILayoutElement.minWidth => ((ILayoutElement)this).preferredWidth;
    /// <summary>
    /// The ring needs room on both sides: a thickness of 2 gives a preferred width and height of 4,
    /// which the minimum sizes repeat.
    /// </summary>
    float ILayoutElement.preferredWidth => m_Thickness * 2;
    float ILayoutElement.flexibleWidth => -1;
    float ILayoutElement.minHeight => ((ILayoutElement)this).preferredHeight;
    float ILayoutElement.preferredHeight => m_Thickness * 2;
    float ILayoutElement.flexibleHeight => -1;
    int ILayoutElement.layoutPriority => 0;

    void ILayoutElement.CalculateLayoutInputHorizontal()
    {
    }

    void ILayoutElement.CalculateLayoutInputVertical()
    {
    }

    #endregion Layout

    /// <summary>
    /// Only sets the hollow flag and the thickness; ElementBuilder builds the ring from them.
    /// </summary>
    public override void DoModify(ref ElementData elementData)
    {
      elementData.hollow = true;
      elementData.thickness = m_Thickness;
    }
  }
}
