using UnityEngine;

namespace Valvalix.HardwareAPI.Unity
{
    /// <summary>
    /// Implemented by devices that track orientation (Inverse3)
    /// </summary>
    public interface IOrientationTrackedDevice
    {
        /// <summary>
        /// Current orientation of the device
        /// </summary>
        Quaternion orientation { get; }
        
        /// <summary>
        /// Calibrates the orientation of the device by zeroing it
        /// </summary>
        void CalibrateOrientation();
    }
}
