using Valvalix.Models;
using System;
using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    [Serializable]
    public struct DeviceTypeAssets
    {
        [SerializeField]
        Sprite m_Icon;

        public Sprite icon => m_Icon;
    }

    /// <summary>
    /// Per device type assets keyed by string, created from the asset menu.
    /// </summary>
    [CreateAssetMenu (menuName = "Valvalix/DeviceTypeAssetLibrary", fileName = "new DeviceTypeAssetLibrary.asset", order = 200)]
    public class DeviceTypeAssetLibrary : AssetLibrary<string, DeviceTypeAssets>
    { }
}
