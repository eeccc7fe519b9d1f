/*
 * Enumerates five named states for a serial port: unlisted, awaiting, accepted, rejected and
 * excepted.
 */
using System.Runtime.CompilerServices;
using Valvalix.Models;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public enum SerialPortStatus
    {
        Unlisted,
        Awaiting,
        Accepted,
        Rejected,
        Excepted
    }
}
