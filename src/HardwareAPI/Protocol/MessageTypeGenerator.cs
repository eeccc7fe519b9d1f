/*
 * Base for generators that feed message types into a ProtocolDefinitionBuilder. Subclasses
 * override the host and device sequences, and Generate adds every host type before any device
 * type. Both sequences default to empty, so a subclass overriding neither adds nothing.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public abstract class MessageTypeGenerator<THeaderTypeProvider> : IProtocolDefinitionGenerator
    {
        protected readonly THeaderTypeProvider m_HeaderTypeProvider;
        protected readonly IReadOnlyCollection<string> m_Tags;

        protected virtual IEnumerable<MessageType> GenerateHostMessageTypes()
        {
            yield break;
        }

        protected virtual IEnumerable<MessageType> GenerateDeviceMessageTypes()
        {
            yield break;
        }

        public MessageTypeGenerator(THeaderTypeProvider headerTypeProvider, params string[] tags)
        {
            m_HeaderTypeProvider = headerTypeProvider;
            // The tags are copied into a new list, so later changes to the passed array do not
            // reach m_Tags; with no tags it is empty.
            m_Tags = new List<string>(tags).AsReadOnly();
        }

        public virtual void Generate(in ProtocolDefinitionBuilder builder)
        {
            foreach (var messageType in GenerateHostMessageTypes())
            {
                builder.AddHostMessageType(messageType);
            }

            foreach (var messageType in GenerateDeviceMessageTypes())
            {
                builder.AddDeviceMessageType(messageType);
            }
        }
    }
}
