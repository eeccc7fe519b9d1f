namespace Valvalix.HardwareAPI.Unity
{
    
    /// <summary>
    /// Implemented by devices and monobehaviours that expose device frequency
    /// </summary>
    public interface IFrameRateProvider
    {
        /// <summary>
        /// Targeted frequency for the device
        /// </summary>
        int targetFrequency { get; }

        /// <summary>
        /// Actual frequency of the device
        /// </summary>
        int actualFrequency { get; }
    }
}
