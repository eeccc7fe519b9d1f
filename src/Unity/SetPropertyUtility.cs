/*
 * Assigns a new value to a field only when it differs, and returns whether it did, so callers can
 * skip work when nothing changed.
 */
using System.Collections.Generic;

namespace Valvalix.Unity
{
    /// <summary>
    /// Sets a property's backing field and tells whether it changed.
    /// </summary>
    public static class SetPropertyUtility
    {
        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
            {
                return false;
            }
            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Two nulls count as unchanged; otherwise the old value's Equals decides, so a null
            // old value with a non-null new one always assigns.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return false;
            }
            currentValue = newValue;
            return true;
        }
    }
}
