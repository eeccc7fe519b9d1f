namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Represents something that is defined by a <see cref="MessageTypeGroup"/> and a <see cref="MessageClass"/> paired into one 16 bit value, defined as <see cref="HeaderType"/>.
    /// Its really just a wrapper around the <see cref="HeaderType"/>, since you could otherwise just extract these values from the <see cref="HeaderType"/>.
    /// </summary>
    public interface IQualified
    {
        /// <summary>
        /// Gets the <see cref="MessageTypeGroup"/> part of the <see cref="headerType"/>.
        /// </summary>
        /// <value>The group.</value>
        MessageTypeGroup group { get; }
        /// <summary>
        /// Gets the <see cref="HeaderType"/>.
        /// </summary>
        /// <value>The header type containing a message type ID which is built out of a <see cref="MessageTypeGroup"/> and a <see cref="MessageClass"/>.</value>
        HeaderType headerType { get; }
    }
}
