namespace Valvalix.HardwareAPI
{
    /// <summary>
    /// Where a device is reached: an address within a namespace of addresses (serial ports, say).
    /// </summary>
    public interface IEndpoint
    {
        string address { get; }
        string addressNamespace { get; }
    }

    /// <summary>
    /// A device's link to the host.
    /// </summary>
    public interface IConnection : IEndpoint
    {
    }

    /// <summary>
    /// A loop that runs at a target frequency; each pass has an index one higher than the last.
    /// </summary>
    public interface ILoop
    {
        double targetFrequency { get; }
        double actualFrequency { get; }

        /// <summary>
        /// True, and <paramref name="index"/> set to the current pass, when the loop has passed
        /// since <paramref name="index"/>.
        /// </summary>
        bool Diff(ref long index);
    }
}
