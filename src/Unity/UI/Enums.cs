/*
 * Enums shared by the UI code: blend modes, and a byte flag set of edges whose corner values each
 * combine one vertical and one horizontal edge bit.
 */
namespace Valvalix.Unity.UI
{
  public enum BlendMode
  {
    Normal,
    Multiply,
    Add,
    Subtract
  }

  /// <summary>
  /// Each corner value is the OR of two edge bits, so masking a value with Upper or Left tells
  /// which edges it touches.
  /// </summary>
  public enum EdgeCorner : byte
  {
    // 0b000001
    Upper = 1,

    // 0b000010
    Lower = 2,

    // 0b000100
    Left = 4,

    // 0b001000
    Right = 8,

    // 0b000101
    UpperLeft = Upper | Left,

    // 0b001001
    UpperRight = Upper | Right,

    // 0b000110
    LowerLeft = Lower | Left,

    // 0b001010
    LowerRight = Lower | Right
  }
}
