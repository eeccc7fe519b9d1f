/*
 * Holds the label and value text components of one list row.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    public class LabeledValueUI : MonoBehaviour
    {
        public TextComponent labelText;
        public TextComponent valueText;
    }
}
