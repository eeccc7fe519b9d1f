/*
 * Abstract base for corner-shaping modifiers. It keeps four radii, clamps them when they are set,
 * and reports a layout size big enough for the corners. Subclasses turn the radii into element
 * data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  public abstract class CornerModifier : Modifier, ILayoutElement, ICorners
  {
    [SerializeField]
    private bool m_Locked = true;

    [SerializeField]
    [Tooltip("Lower left corner radius.")]
    protected float m_LowerLeftRadius = 10f;

    [SerializeField]
    [Tooltip("Upper left corner radius.")]
    protected float m_UpperLeftRadius = 10f;

    [SerializeField]
    [Tooltip("Upper right corner radius.")]
    protected float m_UpperRightRadius = 10f;

    [SerializeField]
    [Tooltip("Lower right corner radius.")]
    protected float m_LowerRightRadius = 10f;

    /// <summary>
    /// When set, radii are fractions of the element's shorter side, which subclasses turn into
    /// lengths. The setters then clamp to 0..1 instead of to zero and above.
    /// </summary>
    [SerializeField]
    protected bool m_Relative = false;

    /// <summary>
    /// Values written straight to the serialized fields skip this clamp.
    /// </summary>
    public float lowerLeftRadius
    {
      get => m_LowerLeftRadius;
      set
      {
        m_LowerLeftRadius = m_Relative ? Mathf.Clamp01(value) : Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public float upperLeftRadius
    {
      get => m_UpperLeftRadius;
      set
      {
        m_UpperLeftRadius = m_Relative ? Mathf.Clamp01(value) : Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public float upperRightRadius
    {
      get => m_UpperRightRadius;
      set
      {
        m_UpperRightRadius = m_Relative ? Mathf.Clamp01(value) : Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public float lowerRightRadius
    {
      get => m_LowerRightRadius;
      set
      {
        m_LowerRightRadius = m_Relative ? Mathf.Clamp01(value) : Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    /// <summary>
    /// Goes through each setter, so every radius is clamped and the element is marked dirty four
    /// times.
    /// </summary>
    public void SetRadiusAll(float radius)
    {
      lowerLeftRadius = radius;
      lowerRightRadius = radius;
      upperLeftRadius = radius;
      upperRightRadius = radius;
    }

    #region Layout

    float ILayoutElement.minWidth => ((ILayoutElement)this).preferredWidth;

    /// <summary>
    /// The widest left radius plus the widest right radius, the same pairing ElementBuilder uses to
    /// fit radii to the rect. For radii of 10 lower left, 20 upper left, 5 upper right and 8 lower
    /// right, this gives 28 wide and 30 tall. With a parent, the parent's size is reported instead.
    /// </summary>
    float ILayoutElement.preferredWidth =>
      m_Parent != null
        ? (m_Parent as ILayoutElement).preferredWidth
        : Mathf.Max(m_LowerLeftRadius, m_UpperLeftRadius) + Mathf.Max(m_LowerRightRadius, m_UpperRightRadius);

    float ILayoutElement.flexibleWidth => -1;

    float ILayoutElement.minHeight => ((ILayoutElement)this).preferredHeight;

    float ILayoutElement.preferredHeight =>
      m_Parent != null
        ? (m_Parent as ILayoutElement).preferredHeight
        : Mathf.Max(m_LowerLeftRadius, m_LowerRightRadius) + Mathf.Max(m_UpperLeftRadius, m_UpperRightRadius);

    float ILayoutElement.flexibleHeight => -1;

    int ILayoutElement.layoutPriority => 0;

    void ILayoutElement.CalculateLayoutInputHorizontal()
    {
    }

    void ILayoutElement.CalculateLayoutInputVertical()
    {
    }

    #endregion Layout
  }
}
