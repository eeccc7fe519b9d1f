using UnityEngine;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class DoubleUIFormatter : UIValueTypeFormatter<double>
  {
    public void Format(float value)
    {
      ((UIFormatter<double>)this).Format((double)value);
    }

    public new void Format(float? value)
    {
      double? result;

      if(!value.HasValue)
      {
        double? temporary;
        temporary = null;
        result = temporary;
      }
      else
      {
        result = (double)value.Value;
      }

      Format(result);
    }
  }
}
