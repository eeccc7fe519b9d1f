/*
 * Wraps either a legacy UI Text or a TextMesh Pro text behind one serializable handle, so callers
 * can read and write text without knowing which kind it holds. Shared Graphic members pass
 * straight through, while text dispatches on the runtime type. An extension method finds such a
 * component among a GameObject's children and prefers legacy Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard.UI
{
    [Serializable]
    public struct TextComponent
    {
        /// <summary>
        /// The ObjectTypes attribute lists the two allowed kinds, both of which derive from
        /// Graphic.
        /// </summary>
        [SerializeField]
        [ObjectTypes (typeof (Text), typeof (TMPro.TMP_Text))]
        Graphic m_Text;

        public Transform transform => m_Text.transform;
        public RectTransform rectTransform => m_Text.rectTransform;
        public GameObject gameObject => m_Text.gameObject;
        public string name { get => m_Text.name; set => m_Text.name = value; }
        public bool enabled { get => m_Text.enabled; set => m_Text.enabled = value; }
        public Color color { get => m_Text.color; set => m_Text.color = value; }
        public Material material { get => m_Text.material; set => m_Text.material = value; }

        public string text
        {
            get
            {
                // Throws NullReferenceException when the handle is default or holds a Graphic of
                // neither kind.
                if (m_Text is Text uiTextComponent)
                {
                    return uiTextComponent.text;
                }
                else if (m_Text is TMPro.TMP_Text tmptext)
                {
                    return tmptext.text;
                }
                else
                {
                    throw new NullReferenceException ();
                }
            }

            set
            {
                if (m_Text is Text uiTextComponent)
                {
                    uiTextComponent.text = value;
                    return;
                }
                else if (m_Text is TMPro.TMP_Text tmptext)
                {
                    tmptext.text = value;
                    return;
                }
                else
                {
                    throw new NullReferenceException ();
                }
            }
        }

        public TextComponent (Text text) => m_Text = text;
        public TextComponent (TMPro.TMP_Text text) => m_Text = text;
    }

    public static class TextComponentExtensions
    {
        /// <summary>
        /// Legacy Text is searched first among active children, so a hierarchy with both kinds
        /// yields the Text; with neither, the default handle is returned and its text access
        /// throws.
        /// </summary>
        public static TextComponent GetTextComponentInChildren (this GameObject gameObject)
        {
            var uiTextComponent = gameObject.GetComponentInChildren<Text> ();

            if (uiTextComponent != null)
            {
                return new TextComponent (uiTextComponent);
            }

            var tmpTextComponent = gameObject.GetComponentInChildren<TMPro.TMP_Text> ();

            if (tmpTextComponent != null)
            {
                return new TextComponent (tmpTextComponent);
            }

            return default;
        }
    }
}
