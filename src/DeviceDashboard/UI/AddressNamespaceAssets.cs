/*
 * Serializable pair of sprites for the connected and disconnected states, set in the Inspector and
 * read-only from code through the properties.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    [System.Serializable]
    public struct AddressNamespaceAssets
    {
        [SerializeField] Sprite m_Connected;
        [SerializeField] Sprite m_Disconnected;

        public Sprite connected => m_Connected;
        public Sprite disconnected => m_Disconnected;
    }
}
