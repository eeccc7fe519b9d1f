/*
 * Text with a bold switch that changes only the bold part of fontStyle and leaves italic as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    public class ExtendedText : Text
    {
        public bool isBold
        {
            get
            {
                // Masking with Bold makes both Bold and BoldAndItalic read as bold.
                return (fontStyle & FontStyle.Bold) == FontStyle.Bold;
            }
            set
            {
                SetBold(value);
            }
        }

        public void SetBold(bool bold)
        {
            // Nothing changes when the style already matches, so setting the same value twice is
            // harmless.
            if (bold != isBold)
            {
                // Each of the four styles maps to its partner with bold added or removed. For
                // example, Italic with bold set becomes BoldAndItalic, and BoldAndItalic with bold
                // cleared becomes Italic.
                switch (fontStyle)
                {
                    case FontStyle.Normal:
                        if (bold)
                        {
                            fontStyle = FontStyle.Bold;
                        }
                        break;
                    case FontStyle.Bold:
                        if (!bold)
                        {
                            fontStyle = FontStyle.Normal;
                        }
                        break;
                    case FontStyle.Italic:
                        if (bold)
                        {
                            fontStyle = FontStyle.BoldAndItalic;
                        }
                        break;
                    case FontStyle.BoldAndItalic:
                        if (!bold)
                        {
                            fontStyle = FontStyle.Italic;
                        }
                        break;
                }
            }
        }
    }
}
