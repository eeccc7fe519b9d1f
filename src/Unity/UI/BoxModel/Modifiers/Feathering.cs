using UnityEngine;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  /// <summary>
  /// Sets the feathering flag and amount in the element data; ElementBuilder draws them as a
  /// fringe fading out around the edge.
  /// </summary>
  [AddComponentMenu("UI/Modifiers/Feathering")]
  public class Feathering : Modifier, IFeathering
  {
    [SerializeField]
    [Tooltip("Amount of feathering to add.")]
    private float m_Amount = 2f;

    public float amount
    {
      get => m_Amount;
      set
      {
        m_Amount = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public override void DoModify(ref ElementData elementData)
    {
      elementData.featered = true;
      elementData.featherAmount = m_Amount;
    }
  }
}
