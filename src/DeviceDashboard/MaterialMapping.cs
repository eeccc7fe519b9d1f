/*
 * Pairs a material-set key with the Unity material serialized for it.
 */
using System;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [Serializable]
    public struct MaterialMapping
    {
        public MaterialSetKey key;
        public Material material;
    }
}
