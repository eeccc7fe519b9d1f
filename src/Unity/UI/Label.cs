/*
 * Holds inspector-assigned Text and background Graphic references and exposes each through a
 * getter-only property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
  public class Label : MonoBehaviour
  {
    [SerializeField]
    Text m_Text = null;

    [SerializeField]
    Graphic m_Background = null;

    public Text text
    {
      get { return m_Text; }
    }

    public Graphic background
    {
      get { return m_Background; }
    }
  }
}
