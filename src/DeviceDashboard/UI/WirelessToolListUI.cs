/*
 * Keeps one row per tool address in the tool device list. Accepting a new address clones the row
 * template and labels it with the address and the handle's device ID. It also binds an inspector
 * model and makes the row's button populate the inspector. Accepting a known address re-enables
 * its row, and delisting disables the row without removing it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard.UI
{
    public class WirelessToolListUI : DeviceListUI
    {
        public DeviceInspectorUI deviceInspector;
        public WirelessToolManager wirelessToolManager;

        Dictionary<string, CanvasGroup> m_Groups = new Dictionary<string, CanvasGroup>();

        public override DeviceType deviceType => DeviceType.Tool;

        public override void OnAccept (string address)
        {
            if (m_Groups.TryGetValue (address, out var group))
            {
                group.interactable = true;
                return;
            }

            var instance = Instantiate (prefabRect.gameObject, containerRect, false);
            instance.SetActive (true);

            var (_, _, handleInfoResponse, _) = serialPortProvider.Query (address).info.Value;

            // The ID is shown as four hex digits, so device ID 42 appears as 002A.
            var toolId = handleInfoResponse.Value.deviceId;

            instance.GetComponentInChildren<Text> ().text = $"<b>{address}</b> Valvalix Handle {toolId:X4}";

            var uiModel = instance.GetComponentInChildren<DeviceInspectorUIModel> ();
            uiModel.Bind (address);

            var button = instance.GetComponentInChildren<Button> ();
            button.onClick.AddListener (() => {
                deviceInspector.Populate (uiModel);
            });

            group = instance.GetComponentInChildren<CanvasGroup> ();
            m_Groups.Add (address, group);

            placeholder.SetActive (false);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an address that was never accepted.
        /// </summary>
        public override void OnDelist (string address)
        {
            m_Groups[address].interactable = false;
        }
    }
}
