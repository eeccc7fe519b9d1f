namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Represents a tag that describes a piece of information provided by a device.
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string name { get; }
        /// <summary>
        /// Gets the type of the communication.
        /// </summary>
        /// <value>The type of the communication.</value>
        public CommunicationType communicationType { get; }
        /// <summary>
        /// Gets the length of the buffer.
        /// </summary>
        /// <value>The length of the buffer.</value>
        public int bufferLength { get; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Tag"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="communicationType">Describes if the information is an input, output or status message.</param>
        /// <param name="bufferLength">The maximum length of the information.</param>
        public Tag(string name, CommunicationType communicationType, int bufferLength)
        {
            // Only negative lengths are rejected, so zero is accepted as a valid maximum length.
            // The name is stored without any check, so it may be null or empty.
            if (bufferLength < 0)
            {
                throw new System.ArgumentException($"Cannot be negative.", nameof(bufferLength));
            }
            // Every value is assigned once here and exposed through get-only properties, so a tag
            // cannot change after construction.
            this.name = name;
            this.communicationType = communicationType;
            this.bufferLength = bufferLength;
        }
    }
}
