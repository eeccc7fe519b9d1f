/*
 * Base for UI lists of one DeviceType: subclasses receive OnAccept and OnDelist for an address and
 * build rows from prefabRect into containerRect.
 */
using Valvalix.HardwareAPI.Unity;

using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    public abstract class DeviceListUI : MonoBehaviour
    {
        public SerialPortProvider serialPortProvider;

        public RectTransform containerRect;
        public RectTransform prefabRect;
        public GameObject placeholder;
        public RectTransform busyRect;

        public DeviceTypeAssetLibrary deviceTypeAssetLibrary;
        public AddressNamespaceAssetLibrary addressNamespaceAssetLibrary;

        public abstract DeviceType deviceType { get; }

        public abstract void OnAccept(string address);
        public abstract void OnDelist(string address);

        protected virtual void Awake()
        {
            // The prefab row is a hidden template in the layout; subclasses clone it and activate
            // each copy.
            prefabRect.gameObject.SetActive(false);
        }
    }
}
