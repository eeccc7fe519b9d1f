/*
 * Declares shared protocol enums for communication mode, byte-backed handedness and whether a
 * field set belongs to a message or payload, plus a named-fields interface.
 */
namespace Valvalix.HardwareAPI.Protocol {
    public enum CommunicationType {
        DEFAULT,
        ASYNC,
    }

    /// <summary>
    /// The handedness of a Device.
    /// </summary>
    public enum Handedness : byte {
        Left,
        Right,
    }

    public interface IPayloadType {
        string name { get; }
        MessageFields fields { get; }
    }

    public enum MessageFieldsType {
        Message,
        Payload
    }
}
