/*
 * Serializable shapes for remote data: a find response wraps a list of entries, each pairing an
 * integer id with typed attributes such as a device name record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.HardwareAPI.Internal.Remote.Types
{
    [Serializable]
    public struct Entry<T>
    {
        public int id;
        public T attributes;
    }

    [Serializable]
    public struct DeviceName
    {
        public int device_model_number;
        public int device_id_number;
        public string device_name;
    }

    [Serializable]
    public struct FindResponse<T>
    {
        public List<Entry<T>> data;
    }
}
