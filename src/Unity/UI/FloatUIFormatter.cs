using UnityEngine;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class FloatUIFormatter : UIValueTypeFormatter<float>
  {
    public void Format(double value)
    {
      ((UIFormatter<float>)this).Format((float)value);
    }

    public new void Format(double? value)
    {
      float? result;

      if(!value.HasValue)
      {
        float? temporary;
        temporary = null;
        result = temporary;
      }
      else
      {
        result = (float)value.Value;
      }

      base.Format(result);
    }
  }
}
