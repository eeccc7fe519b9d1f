using UnityEngine;
using UnityEngine.Events;
using System;
#if UNITY_EDITOR
using UnityEditor.Events;
#endif

namespace Valvalix.Unity.UI
{
  public class UIFormatter<T> : MonoBehaviour
  {
    [SerializeField]
    string m_Format = "{0}";

    [Space]

    [SerializeField]
    protected UnityEvent<string> m_OnFormat = new UnityEvent<string>();

    public UnityEvent<string> onFormat
    {
      get { return m_OnFormat; }
    }

    public void Format(T value)
    {
      try
      {
        m_OnFormat.Invoke(string.Format(m_Format, value));
      }
      catch(Exception exception)
      {
        Debug.LogException(exception);
      }
    }
  }
}
