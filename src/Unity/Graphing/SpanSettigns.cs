/*
 * Serializable span settings that hold a single size value.
 */
using System;
using UnityEngine;

namespace Valvalix.Unity.Graphing
{
    [Serializable]
    public class SpanSettigns
    {
        public float size;
    }
}
