/*
 * Contract for anything that can drop samples older than a given time.
 */
using System;

namespace Valvalix.Unity.Graphing
{
    public interface ITimeSeries
    {
        void TrimTo(DateTime time);
    }
}
