using System;

namespace Valvalix.HardwareAPI.Unity
{
    /// <summary>
    /// Interface implemented by all monobehaviours
    /// </summary>
    public interface IDeviceBehaviour
    {
        /// <summary>
        /// The base device of the monobehaviour
        /// </summary>
        Device device { get; }

        /// <summary>
        /// Type of the device
        /// </summary>
        Type deviceType { get; }
    }

    /// <summary>
    /// Interface implemented by all monobehaviours
    /// </summary>
    /// <typeparam name="TDevice">Type of the hardware interface device</typeparam>
    public interface IDeviceBehaviour<TDevice> : IDeviceBehaviour where TDevice : Device
    {
        /// <summary>
        /// The hardware interface device of the monobehaviour
        /// </summary>
        new TDevice device { get; }
    }
}
