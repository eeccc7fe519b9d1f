using UnityEngine;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class UIValueTypeFormatter<T> : UIFormatter<T> where T : struct
  {
    [Space]

    [SerializeField]
    string m_NullText = "-";

    [Space]

    [SerializeField]
    UnityEvent<bool> m_OnFormatNominal = new UnityEvent<bool>();

    [Space]

    [SerializeField]
    UnityEvent<T> m_OnValue = new UnityEvent<T>();


    [Space]

    [SerializeField]
    UnityEvent m_OnNull = new UnityEvent();

    public UnityEvent<bool> onFormatNominal
    {
      get { return m_OnFormatNominal; }
    }

    public UnityEvent<T> onValue
    {
      get { return m_OnValue; }
    }

    public UnityEvent onNull
    {
      get { return m_OnNull; }
    }

    public void Format(T? value)
    {
      if(value.HasValue)
      {
        m_OnFormatNominal.Invoke(true);
        m_OnValue.Invoke(value.Value);
        base.Format(value.Value);
      }
      else
      {
        m_OnFormatNominal.Invoke(false);
        m_OnNull.Invoke();
        m_OnFormat.Invoke(m_NullText);
      }
    }

    public void FormatNull()
    {
      Format(null);
    }
  }
}
