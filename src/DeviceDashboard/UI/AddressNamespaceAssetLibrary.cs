/*
 * Declares a string-keyed AssetLibrary of AddressNamespaceAssets that can be created as an asset
 * from Unity's Create menu.
 */
using UnityEngine;
using Valvalix.Unity;

namespace Valvalix.DeviceDashboard.UI
{
    [CreateAssetMenu(menuName = "Valvalix/AddressNamespaceAssetLibrary",
        fileName = "new AddressNamespaceAssetLibrary.asset", order = Defines.CREATE_ASSET_ORDER)]
    public class AddressNamespaceAssetLibrary
        : AssetLibrary<string, AddressNamespaceAssets> { }
}
