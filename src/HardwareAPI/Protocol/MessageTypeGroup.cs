/*
 * Holds one level of a group chain: a header type plus an optional parent group, null at the top.
 */
namespace Valvalix.HardwareAPI.Protocol
{
	public class MessageTypeGroup : IQualified
	{
		public MessageTypeGroup group { get; }
		public HeaderType headerType { get; }

		public MessageTypeGroup(MessageTypeGroup group, HeaderType headerType)
		{
			this.group = group;
			this.headerType = headerType;
		}

		public MessageTypeGroup(HeaderType headerType) : this(null, headerType)
		{
		}
	}
}
