/*
 * Adds a vertex count for each corner to the corner modifier, for subclasses whose arcs are
 * curved.
 */
using UnityEngine;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  public abstract class VariableCornerModifier : CornerModifier
  {
    /// <summary>
    /// The default of 8 gives arcs of 10 points spaced 10 degrees apart.
    /// </summary>
    [SerializeField]
    [Tooltip("Lower left corner vertex count.")]
    protected int m_LowerLeftVertices = 8;

    [SerializeField]
    [Tooltip("Upper left corner vertex count.")]
    protected int m_UpperLeftVertices = 8;

    [SerializeField]
    [Tooltip("Upper right corner vertex count.")]
    protected int m_UpperRightVertices = 8;

    [SerializeField]
    [Tooltip("Lower right corner vertex count.")]
    protected int m_LowerRightVertices = 8;

    /// <summary>
    /// Negative counts clamp to 0, which leaves only the two end points of the arc. Only the mesh
    /// is marked dirty, since the layout size depends on the radii alone.
    /// </summary>
    public int lowerLeftVertices
    {
      get => m_LowerLeftVertices;
      set
      {
        m_LowerLeftVertices = Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
      }
    }

    public int upperLeftVertices
    {
      get => m_UpperLeftVertices;
      set
      {
        m_UpperLeftVertices = Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
      }
    }

    public int upperRightVertices
    {
      get => m_UpperRightVertices;
      set
      {
        m_UpperRightVertices = Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
      }
    }

    public int lowerRightVertices
    {
      get => m_LowerRightVertices;
      set
      {
        m_LowerRightVertices = Mathf.Max(value, 0);
        m_Element.SetVerticesDirty();
      }
    }
  }
}
