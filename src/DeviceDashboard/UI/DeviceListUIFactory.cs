/*
 * Routes serial-port accept and delist events to the list UI registered for each device's type.
 * Awake indexes the serialized lists by device type and then subscribes to the provider's events.
 * Each event queries the provider for the port's info and forwards the port name to the matching
 * list. Missing info or an unregistered type only logs an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    public class DeviceListUIFactory : MonoBehaviour
    {
        [SerializeField]
        [Valvalix.Unity.DisableInPlayMode]
        List<DeviceListUI> m_Lists;
        Dictionary<DeviceType, DeviceListUI> m_ListLookup = new Dictionary<DeviceType, DeviceListUI>();

        public SerialPortProvider provider;

        /// <summary>
        /// Runs the action and returns true only when the provider has info for the port and a list
        /// is registered for its type.
        /// </summary>
        bool TryLookup (string portName, Action<DeviceListUI> action)
        {
            var query = provider.Query (portName);
            if (query.info.HasValue)
            {
                var deviceType = query.info.Value.deviceType;
                DeviceListUI ui;

                if (m_ListLookup.TryGetValue (deviceType, out ui))
                {
                    action (ui);
                    return true;
                }
                else
                {
                    Debug.LogError ($"List UI not defined for device type {deviceType}.", this);
                    return false;
                }
            }
            else
            {
                Debug.LogError ($"Info not available for {portName}.");
                return false;
            }
        }

        void Awake ()
        {
            foreach (var deviceList in m_Lists)
            {
                // Dictionary.Add throws on a duplicate key, so two lists with the same device type
                // stop Awake here, before the provider subscriptions below are added.
                m_ListLookup.Add (deviceList.deviceType, deviceList);
                Debug.Log ($"Registering list UI for device type {deviceList.deviceType}");
            }

            provider.onAccept.AddListener (portName => {
                TryLookup (portName, ui => ui.OnAccept (portName));
            });
            provider.onDelist.AddListener (portName => {
                TryLookup (portName, ui => ui.OnDelist (portName));
            });
        }
    }
}
