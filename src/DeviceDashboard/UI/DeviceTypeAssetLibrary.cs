/*
 * Declares display assets for a device type, holding only an icon sprite exposed read-only, and an
 * asset library keyed by string that stores them.
 */
using Valvalix.Models;
using System;
using UnityEngine;
using Valvalix.Unity;

namespace Valvalix.DeviceDashboard.UI
{
    [Serializable]
    public struct DeviceTypeAssets
    {
        [SerializeField]
        Sprite m_Icon;

        public Sprite icon => m_Icon;
    }

    [CreateAssetMenu (menuName = "Valvalix/DeviceTypeAssetLibrary", fileName = "new DeviceTypeAssetLibrary.asset", order = Defines.CREATE_ASSET_ORDER)]
    public class DeviceTypeAssetLibrary : AssetLibrary<string, DeviceTypeAssets>
    { }
}
