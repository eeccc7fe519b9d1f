/*
 * Lists connected controllers as rows cloned from a prefab, and opens one in the inspector when
 * its button is clicked. OnAccept builds a row the first time an address is accepted, labels it,
 * binds the row's model to the address and records its CanvasGroup. A later accept of that address
 * only re-enables the row and resumes its haptic thread. OnDelist disables the row and pauses the
 * thread, keeping the row for reuse. The first row created while the shared count is zero is
 * selected automatically one frame later.
 */
using Valvalix.HardwareAPI.Unity;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard.UI
{
    public class ControllerListUI : DeviceListUI
    {
        /// <summary>
        /// Static, so the count is shared by all instances, and nothing here lowers it when a
        /// device is delisted.
        /// </summary>
        public static int deviceCount;

        public DeviceInspectorUI deviceInspector;
        public ControllerManager controllerManager;
        public bool runOnClick = true;

        HapticThread m_HapticThread;

        Dictionary<string, CanvasGroup> m_Groups = new Dictionary<string, CanvasGroup>();

        public override DeviceType deviceType => DeviceType.Controller;

        public override void OnAccept(string address)
        {
            // A known address reuses its existing row instead of creating a second one.
            if (m_Groups.TryGetValue(address, out var group)) {
                group.interactable = true;
                if (controllerManager.TryGetDevice(address, out var thread))
                    thread.Resume();
                return;
            }

            var instance = Instantiate(prefabRect.gameObject,
                containerRect, false);
            instance.SetActive(true);

            var result = serialPortProvider.Query(address);
            var (_, info, _, _) = result.info.Value;
            var device = info.Value;

            var label = instance.GetComponentInChildren<Text>();
            // Uses the device's name when it has a non-blank one, else its numeric ID; e.g.
            // address COM3 with ID 42 and no name shows COM3 in bold followed by 42.
            if (!string.IsNullOrWhiteSpace(result.info.Value.name))
                label.text = $"<b>{address}</b> Inverse3 "
                    + $"<b>{result.info.Value.name}</b>";
            else
                label.text = $"<b>{address}</b> Inverse3 {device.deviceId}";

            var uiModel = instance.GetComponentInChildren<DeviceInspectorUIModel>();
            // Bind starts the model's wait for the device, so the row can exist before the device
            // manager has it.
            uiModel.Bind(address);

            var button = instance.GetComponentInChildren<Button>();
            button.onClick.AddListener(() =>
            {
                deviceInspector.Populate(uiModel);
            });

            group = instance.GetComponentInChildren<CanvasGroup>();
            m_Groups.Add(address, group);
            placeholder.SetActive(false);

            // Only the first row gets clicked automatically, and the click is delayed by the
            // coroutine.
            if (deviceCount == 0)
                StartCoroutine(AutoSelect(button));

            ++deviceCount;
        }

        IEnumerator AutoSelect(Button button)
        {
            // Wait until listeners are subscribed before invoking
            yield return null;
            button.onClick.Invoke();
        }

        public override void OnDelist(string address)
        {
            // The address must have been accepted before; the indexer throws for an address not in
            // the dictionary.
            m_Groups[address].interactable = false;

            if (controllerManager.TryGetDevice(address, out var device))
                device.Pause();
        }
    }
}
