using UnityEngine;
using UnityEngine.Events;
using System;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class TimeSpanUIFormatter : UIValueTypeFormatter<TimeSpan>
  {
  }
}
