/*
 * Defines a serializable set of dashboard demo switches, including a target frame rate, and an
 * enum that tells controllers apart from tools.
 */
using System;
using Valvalix.Models;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [Serializable]
    public struct DebuggerDemoConfig
    {
        public int targetFramerate;
        public bool useSpoofDataSources;
        public bool showAsOverlay;
        public bool showTemperatureReadings;
        public bool showVisibilityLayerControls;
        public bool showSerialPortSelector;
    }

    public enum DeviceType
    {
        Controller,
        Tool
    }
}
