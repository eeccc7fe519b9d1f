using UnityEngine;

namespace Valvalix.HardwareAPI.Unity
{
    /// <summary>
    /// Haptic force calculation that takes position of the device.
    /// </summary>
    /// <param name="position">Position of the device.</param>
    /// <returns>Calculated position-dependent force.</returns>
    public delegate Vector3 ForceCalculation1(in Vector3 position);

    /// <summary>
    /// Haptic force calculation that takes position of the device and an additional struct.
    /// </summary>
    /// <param name="position">Position of the device.</param>
    /// <param name="additionalData">Additional data structure. Must only contain unmanaged structs (should be an object of userdata)</param>
    /// <returns>Calculated position-dependent force.</returns>
    public delegate Vector3 ForceCalculation1<TAdditionalData>(in Vector3 position, in TAdditionalData additionalData) where TAdditionalData : struct;

    /// <summary>
    /// Haptic force calculation that takes position and velocity of the device.
    /// </summary>
    /// <param name="position">Position of the device.</param>
    /// <param name="velocity">Velocity of the device.</param>
    /// <returns>Calculated position/velocity-dependent force.</returns>
    public delegate Vector3 ForceCalculation2(in Vector3 position, in Vector3 velocity);

    /// <summary>
    /// Haptic force calculation that takes position and velocity of the device and an additional struct.
    /// </summary>
    /// <param name="position">Position of the device.</param>
    /// <param name="velocity">Velocity of the device.</param>
    /// <param name="additionalData">Additional data structure. Must only contain unmanaged structs (should be an object of userdata)</param>
    /// <returns>Calculated position/velocity-dependent force.</returns>
    public delegate Vector3 ForceCalculation2<TAdditionalData>(in Vector3 position, in Vector3 velocity, in TAdditionalData additionalData) where TAdditionalData : struct;
}
