/*
 * Defines a source of values read by group type and index, plus an event raised whenever those
 * values change.
 */
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
    public interface IDataProvider
    {
        #region Properties

        UnityEvent onModified { get; }
        #endregion

        #region Methods

        bool TryGetValue<TGroup, TValue>(int index, out TValue value);
        #endregion
    }
}
