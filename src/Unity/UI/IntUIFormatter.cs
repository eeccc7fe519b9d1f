using UnityEngine;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class IntUIFormatter : UIValueTypeFormatter<int>
  {
  }
}
