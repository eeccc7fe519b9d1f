/*
 * Shows one device's details in a panel: static info rows, a button per control, live data rows
 * and the measured update rate. Populate clears the panel, keeps the model, fills the info rows
 * and control buttons, shows the toolbars, and then calls the model's OnShow. Update polls the
 * serial port status every frame, and while the address is accepted it refreshes the data rows and
 * the Hz readout. Control buttons are pooled: Clear strips their listeners and deactivates them,
 * and GetInstance reuses them by index before cloning the prefab.
 */
using Valvalix.HardwareAPI.Unity;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard.UI
{
    public class DeviceInspectorUI : MonoBehaviour
    {
        public SerialPortProvider serialPortProvider;

        public GameObject labeledValuePrefab;
        public GameObject controlButtonPrefab;
        public TextComponent hzValue;
        public TextComponent hzTarget;
        public CanvasGroup canvasGroup;
        public GameObject placeholder;
        public List<GameObject> toolbars = new List<GameObject>();

        public LabeledValueListUI info;
        public LabeledValueListUI data;

        /// <summary>
        /// Set by Populate; Update queries the provider with it every frame.
        /// </summary>
        string m_Address;

        List<GameObject> m_ControlButtonInstances = new List<GameObject>();

        IFrameRateProvider m_FrameRateProvider;
        public LayoutGroup layoutGroup;

        void Awake()
        {
            // The prefabs sit in the layout as templates that stay inactive; only their clones are
            // shown.
            labeledValuePrefab.gameObject.SetActive(false);
            controlButtonPrefab.gameObject.SetActive(false);
            // Top padding is 10 in the empty state and 20 once populated.
            layoutGroup.padding.top = 10;
            hzValue.text = $"---- --";

            foreach (var toolbar in toolbars)
                toolbar.SetActive(false);
            placeholder.SetActive(true);
        }

        public void Clear()
        {
            info.Clear();
            data.Clear();

            // Instances are kept rather than destroyed; removing listeners stops a later Populate
            // from stacking old actions on the same button.
            foreach (var instance in m_ControlButtonInstances) {
                // Components are only found in children while the instance is active.
                instance.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                var textComponent = instance.GetTextComponentInChildren();
                textComponent.text = string.Empty;
                instance.gameObject.SetActive(false);
            }

            layoutGroup.padding.top = 10;
            hzValue.text = $"---- --";

            foreach (var toolbar in toolbars)
                toolbar.SetActive(false);
            placeholder.SetActive(true);
        }

        /// <summary>
        /// Returns the pooled instance at index if there is one, else clones the prefab under the
        /// same parent and appends it, activating it either way; e.g. with two pooled and index 2,
        /// a third clone is made.
        /// </summary>
        GameObject GetInstance(List<GameObject> instances, int index, GameObject prefab)
        {
            GameObject instance;

            if (instances.Count > index) {
                instance = instances[index];
            }
            else {
                instance = Instantiate(prefab, prefab.transform.parent, false);
                instances.Add(instance);
            }

            instance.SetActive(true);
            return instance;
        }

        DeviceInspectorUIModel m_Model;

        public void Populate(DeviceInspectorUIModel model)
        {
            // Clearing first hides every pooled button, so buttons beyond this model's control
            // count stay hidden.
            Clear();
            m_Model = model;

            layoutGroup.padding.top = 20;
            m_Address = model.address;
            info.Show(model.GetInfoProperties());

            var index = 0;
            foreach (var (label, tooltip, action) in model.GetControls()) {
                var instance = GetInstance(m_ControlButtonInstances, index++,
                    controlButtonPrefab);
                var button = instance.GetComponentInChildren<Button>();
                button.onClick.AddListener(action);
                var textComponent = instance.GetTextComponentInChildren();
                textComponent.text = label;

                if (!string.IsNullOrWhiteSpace(tooltip)) {
                    // Reuses a Tooltip already under the instance or adds one to it.
                    var instanceTooltip =
                        instance.GetComponentInChildren<Tooltip>()
                        ?? instance.AddComponent<Tooltip>();
                    instanceTooltip.text = tooltip;
                }
            }

            // Captured once per Populate; Update skips the Hz readout while this is null.
            m_FrameRateProvider = model.GetFrameRateProvider();

            foreach (var toolbar in toolbars)
                toolbar.SetActive(true);

            placeholder.SetActive(false);
            // Called last, after the panel is built for this model.
            model.OnShow();
        }

        void Update()
        {
            var result = serialPortProvider.Query(m_Address);
            // Only the Accepted status makes the panel interactive and refreshes the data rows;
            // any other status disables interaction and leaves the last values shown.
            if (result.status == SerialPortStatus.Accepted) {
                canvasGroup.interactable = true;

                data.Show(m_Model.GetDataPropreties());

                if (m_FrameRateProvider != null)
                    hzValue.text = $"{m_FrameRateProvider.actualFrequency} Hz";
            }
            else {
                canvasGroup.interactable = false;
            }
        }
    }
}
