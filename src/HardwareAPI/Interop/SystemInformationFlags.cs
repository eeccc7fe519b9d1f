/*
 * Bit flags with None as zero and SessionOnly in the lowest bit, so further flags can be combined
 * with bitwise OR.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using Valvalix.Unity;
using Valvalix.HardwareAPI.Interop.Remote;
using Debug = UnityEngine.Debug;

namespace Valvalix.HardwareAPI.Interop
{
    [Flags]
    enum SystemInformationFlags
    {
        None = 0,
        SessionOnly = 1 << 0,
    }
}
