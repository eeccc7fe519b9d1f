/*
 * Picks the min, max or preferred size vector of a LayoutInput by LayoutInputType; any other enum
 * value throws a plain Exception.
 */
using System;
using UnityEngine;

namespace Valvalix.Unity.UI
{
  public static class LayoutInputExtensions
  {
    public static Vector2 GetSize(this LayoutInput input, LayoutInputType type)
    {
      switch(type)
      {
        case(LayoutInputType.Min):       return input.minSize;
        case(LayoutInputType.Max):       return input.maxSize;
        case(LayoutInputType.Preferred): return input.preferredSize;
        default: throw new Exception();
      }
    }
  }
}
