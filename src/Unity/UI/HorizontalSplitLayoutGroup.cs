using UnityEngine;

namespace Valvalix.Unity.UI
{
  /// <summary>
  /// A split layout group that lays out its children horizontally.
  /// </summary>

  [AddComponentMenu("Valvalix/UI/Split Layout Group (Horizontal)")]
  public class HorizontalSplitLayoutGroup : SplitLayoutGroup
  {
    /// <summary>
    /// Children are laid out along the horizontal axis (index 0), with the vertical axis (index 1)
    /// secondary.
    /// </summary>
    protected override int primaryAxis
    {
      get { return (int)RectTransform.Axis.Horizontal; }
    }

    protected override int secondaryAxis
    {
      get { return (int)RectTransform.Axis.Vertical; }
    }
  }
}
