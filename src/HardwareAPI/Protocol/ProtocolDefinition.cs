/*
 * Gathers a protocol's tags, header types, payload types, host and device message types and usage
 * patterns into read-only lists.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
	public class ProtocolDefinition
	{
		public IReadOnlyList<Tag> tags;
		public IReadOnlyList<HeaderType> headerTypes;
		public IReadOnlyList<PayloadType> payloadTypes;
		public IReadOnlyList<MessageType> hostMessageTypes;
		public IReadOnlyList<MessageType> deviceMessageTypes;
		public IReadOnlyList<UsagePattern> usagePatterns;

		public ProtocolDefinition(IEnumerable<Tag> tags, IEnumerable<HeaderType> headerTypes, IEnumerable<PayloadType> payloadTypes, IEnumerable<MessageType> requestMessageTypes, IEnumerable<MessageType> responseTypes, IEnumerable<UsagePattern> usagePatterns)
		{
			// Copying each sequence into a new list means later changes to the caller's
			// collections do not show here.
			this.tags				= (new List<Tag>(tags)).AsReadOnly();
			this.headerTypes		= (new List<HeaderType>(headerTypes)).AsReadOnly();
			this.payloadTypes		= (new List<PayloadType>(payloadTypes)).AsReadOnly();
			// Request types are stored as the host list and response types as the device list.
			this.hostMessageTypes	= (new List<MessageType>(requestMessageTypes)).AsReadOnly();
			this.deviceMessageTypes	= (new List<MessageType>(responseTypes)).AsReadOnly();
			this.usagePatterns		= (new List<UsagePattern>(usagePatterns)).AsReadOnly();
		}
	}
}
