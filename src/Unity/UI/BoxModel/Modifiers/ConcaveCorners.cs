/*
 * A modifier that sets, for each corner, the axis along which ElementBuilder bends that corner's
 * outer arc. When a parent modifier is set, it defers to that parent instead.
 */
using UnityEngine;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [AddComponentMenu("UI/Modifiers/Concave Corners")]
  public class ConcaveCorners : Modifier
  {
    [SerializeField]
    [Tooltip("Lower left corner axis of concavity.")]
    private Concavity m_LowerLeftAxis;

    [SerializeField]
    [Tooltip("Upper left corner axis of concavity.")]
    private Concavity m_UpperLeftAxis;

    [SerializeField]
    [Tooltip("Upper right corner axis of concavity.")]
    private Concavity m_UpperRightAxis;

    [SerializeField]
    [Tooltip("Lower right corner axis of concavity.")]
    private Concavity m_LowerRightAxis;

    /// <summary>
    /// Each axis setter marks the element's mesh and layout dirty so the next rebuild picks up the
    /// new concavity.
    /// </summary>
    public Concavity lowerLeftAxis
    {
      get => m_LowerLeftAxis;
      set
      {
        m_LowerLeftAxis = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public Concavity upperLeftAxis
    {
      get => m_UpperLeftAxis;
      set
      {
        m_UpperLeftAxis = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public Concavity upperRightAxis
    {
      get => m_UpperRightAxis;
      set
      {
        m_UpperRightAxis = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public Concavity lowerRightAxis
    {
      get => m_LowerRightAxis;
      set
      {
        m_LowerRightAxis = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    /// <summary>
    /// With a parent set, none of these fields is written. The parent's Modify runs instead and
    /// writes whatever its own DoModify writes, or nothing if that parent is destroyed or inactive.
    /// </summary>
    public override void DoModify(ref ElementData elementData)
    {
      if (m_Parent == null)
      {
        elementData.lowerLeftCornerConcavity = m_LowerLeftAxis;
        elementData.upperLeftCornerConcavity = m_UpperLeftAxis;
        elementData.upperRightCornerConcavity = m_UpperRightAxis;
        elementData.lowerRightCornerConcavity = m_LowerRightAxis;
      }
      else
      {
        m_Parent.Modify(ref elementData);
      }
    }
  }
}
