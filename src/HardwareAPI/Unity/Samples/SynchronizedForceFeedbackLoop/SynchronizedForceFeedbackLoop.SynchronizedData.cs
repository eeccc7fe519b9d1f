namespace Valvalix.HardwareAPI.Unity.Samples.SynchronizedForceFeedbackLoop
{
    public partial class SynchronizedForceFeedbackLoop
    {
        /// <summary>
        /// The data the main thread hands to the force calculation each frame; this sample hands
        /// none.
        /// </summary>
        private struct SynchronizedData
        {
        }
    }
}
