/*
 * Holds a serialized visibility flag as a ScriptableObject asset, and the visible property raises
 * onToggle with the new value only when that flag actually changes. When the asset is enabled, it
 * calls SetDirty on each scene RenderLayerToggle and RenderLayerToggleGroup whose layer field
 * references this asset.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Valvalix.Unity
{
    [CreateAssetMenu(fileName = "new RenderLayer.asset", menuName = "Valvalix/Render Layer", order = Defines.CREATE_ASSET_ORDER)]
    public class RenderLayer : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField] bool m_Visible;

        public event Action<bool> onToggle;

        public bool visible
        {
            get => m_Visible;
            set
            {
                // Skipping equal values means that assigning true twice in a row raises onToggle
                // only once.
                if (value != m_Visible)
                {
                    m_Visible = value;
                    RaiseOnToggle();
                }
            }
        }

        void RaiseOnToggle()
        {
            onToggle?.Invoke(m_Visible);
        }

        void OnEnable()
        {
            // FindObjectsOfType returns only active loaded objects, so inactive toggles are not
            // marked dirty here.
            foreach (var r in FindObjectsOfType<RenderLayerToggle>())
            {
                if (r.layer == this)
                    r.SetDirty();
            }

            foreach (var r in FindObjectsOfType<RenderLayerToggleGroup>())
            {
                if (r.layer == this)
                    r.SetDirty();
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            
        }
    }
}
