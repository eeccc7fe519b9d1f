/*
 * Serializable pair of one timestamp and one recorded value of type T.
 */
using System;
using UnityEngine;

namespace Valvalix.Unity.Graphing.Data
{
    [Serializable]
    public struct Sample<T>
    {
        public DateTime time;
        public T value;
    }
}
