/*
 * Lists the system's serial port names in a dropdown and keeps one of them selected, raising
 * onSelectPort on each selection. A user's pick in the dropdown becomes the preferred port, which
 * is saved to PlayerPrefs under a key built from the object's name when disabled and loaded again
 * when enabled. Update rebuilds the options only when the set of names changes. It then switches
 * to the preferred port if it has come back, or to the first name if the selected one has gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvalix.IO.Ports;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Valvalix.DeviceDashboard
{
    public class SerialPortSelector : MonoBehaviour
    {
        public const string PORT_NAME_PLAYER_PREFS_ROOT_KEY = "VALVALIX:PORT_NAME";

        [Space]
        [SerializeField] private UnityEvent<string> m_OnSelectPort = new UnityEvent<string>();
        
        [SerializeField] private Dropdown m_PortNameDropdown;

        [Space]
        [SerializeField] private UnityEvent<string> m_OnPortFresh = new UnityEvent<string>();
        [Space]
        [SerializeField] private UnityEvent<string> m_OnPortStale = new UnityEvent<string>();
        
        /// <summary>
        /// Serialized with m_Initialized, so once a key is set and stored with the object, it stays
        /// even if the object is renamed.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private string m_PlayerPrefsInstanceKey = "";

        public string fallback;

        
        private string m_SelectedPortName;
        private string m_PreferredPortName;

        private List<string> m_AvailablePortNames;
        
        [HideInInspector]
        [SerializeField]
        private bool m_Initialized;
        
        public UnityEvent<string> onSelectPort => m_OnSelectPort;
        public UnityEvent<string> onPortFresh => m_OnPortFresh;
        public UnityEvent<string> onPortStale => m_OnPortStale;

        string GetCombinedPlayerPrefsKey()
        {
            // With instance key k, the key is "VALVALIX:PORT_NAME:k".
            return PORT_NAME_PLAYER_PREFS_ROOT_KEY + ":" + m_PlayerPrefsInstanceKey;
        }

        private void Initialize()
        {
            // The object's name stays the same from one run to the next, so the saved preference
            // is found again.
            m_PlayerPrefsInstanceKey = name;
        }

        private void TryInitialize()
        {
            if(!m_Initialized)
            {
                Initialize();
                m_Initialized = true;
            }
        }

        public void SavePortPreference()
        {
            PlayerPrefs.SetString(GetCombinedPlayerPrefsKey(), m_PreferredPortName);
        }

        public void LoadPortPreference()
        {
            m_PreferredPortName = PlayerPrefs.GetString(GetCombinedPlayerPrefsKey(), string.Empty);
        }
        
        protected void OnEnable()
        {
            TryInitialize();
            LoadPortPreference();
        }

        private void Awake()
        {
            // A user's pick becomes both preferred and selected; the dropdown already shows it, so
            // it isn't set again.
            m_PortNameDropdown.onValueChanged.AddListener(selectedValueIndex =>
            {
                string selectedValueText = m_PortNameDropdown.options[selectedValueIndex].text;
                m_PreferredPortName = selectedValueText;
                SelectPortName(selectedValueText, false);
            });
        }

        private void Start()
        {
            // Until this runs the list is null, so SelectPortName called earlier would throw.
            m_AvailablePortNames = new List<string>();
        }

        /// <summary>
        /// Returns false and changes nothing when the name isn't in the current list.
        /// </summary>
        public bool SelectPortName(string portName, bool setDropdown = true)
        {
            bool valueContains = m_AvailablePortNames.Contains(portName);
            if (valueContains)
            {
                SelectPortNameUnchecked(portName, setDropdown);
            }
            return valueContains;
        }

        /// <summary>
        /// No membership check is made here: Update passes FirstOrDefault, which is null for an
        /// empty list, and onSelectPort then gets null.
        /// </summary>
        private void SelectPortNameUnchecked(string portName, bool setDropdown = true)
        {
            m_SelectedPortName = portName;
            if (setDropdown)
            {
                SetDropdownValueWithoutNotify();
            }
            OnSelectPortName();
        }

        /// <summary>
        /// A listener's exception is logged rather than passed on, so the caller carries on.
        /// </summary>
        protected void OnSelectPortName()
        {
            try
            {
                onSelectPort?.Invoke(m_SelectedPortName);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        
        /// <summary>
        /// Returns true and copies the new names when the count differs or any new name is missing
        /// from the old list. For example, going from [COM1, COM2] to [COM2, COM3] is a change;
        /// [COM2, COM1] is not, and the old order stays.
        /// </summary>
        bool MonitorAvailablePortNames()
        {
            var newValue = SerialPort.GetPortNames();

            bool different = newValue.Length != m_AvailablePortNames.Count;

            if (different)
            {
                m_AvailablePortNames.Clear();
                m_AvailablePortNames.AddRange(newValue);
                
                return true;
            }

            for (int i = 0; i < newValue.Length; i++)
            {
                if (!m_AvailablePortNames.Contains(newValue[i]))
                {
                    m_AvailablePortNames.Clear();  
                    m_AvailablePortNames.AddRange(newValue);   
                    return true;
                }
            }

            return false;
        }

        void Update()
        {
            if (MonitorAvailablePortNames())
            {
                m_PortNameDropdown.ClearOptions();
                m_PortNameDropdown.AddOptions(m_AvailablePortNames);

                // The preferred port wins whenever it is present and not already selected: with
                // COM1 selected and preferred COM4 plugged in, the selection moves to COM4.
                if (m_SelectedPortName != m_PreferredPortName && m_AvailablePortNames.Contains(m_PreferredPortName))
                {
                    SelectPortNameUnchecked(m_PreferredPortName);
                }
                else if (!m_AvailablePortNames.Contains(m_SelectedPortName))
                {
                    SelectPortNameUnchecked(m_AvailablePortNames.FirstOrDefault());
                }

                // The options were rebuilt, so the shown index is set again, and a missing
                // selection clamps to 0. Because this is done without notify, the dropdown handler
                // doesn't fire.
                if (m_AvailablePortNames.Count > 0)
                {
                    SetDropdownValueWithoutNotify();
                }
            }
        }

        void SetDropdownValueWithoutNotify()
        {
            m_PortNameDropdown.SetValueWithoutNotify(Mathf.Max(m_AvailablePortNames.IndexOf(m_SelectedPortName), 0));
        }
        
        protected void OnDisable()
        {
            // Must save in OnDisable instead of OnDestroy, because OnDisable is gauranteed to be called
            // at application quit, whereas OnDestroy is not guaranteed.
            
            SavePortPreference();
        }
    }
}
