/*
 * Names two file formats: JSON and plain text.
 */
using System.Runtime.CompilerServices;
using Valvalix.Unity;
using UnityEngine;

namespace Valvalix.HardwareAPI.Interop
{
    public enum FileType
    {
        Json,
        Text
    }
}
