using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    [CreateAssetMenu(menuName = "Valvalix/AddressNamespaceAssetLibrary",
        fileName = "new AddressNamespaceAssetLibrary.asset", order = 200)]
    public class AddressNamespaceAssetLibrary
        : AssetLibrary<string, AddressNamespaceAssets> { }
}
