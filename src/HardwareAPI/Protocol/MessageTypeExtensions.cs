/*
 * Extension helpers for MessageType: whether it has fields, and its header path from the outermost
 * group down to its own header, as an array or as a slash-joined name string.
 */
using System.Linq;
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
	public static class MessageTypeExtensions
	{
		public static bool HasFields(this MessageType messageType, bool includeDiscard = false)
		{
			foreach (MessageField field in messageType.fields)
			{
				// Discard fields count only when includeDiscard is true; an empty field list gives
				// false.
				if (includeDiscard || !field.discard)
					return true;
			}

			return false;
		}
		
		public static HeaderType[] GetFullHeaderTypeArray(this MessageType messageType)
		{
			List<HeaderType> headerTypes = new List<HeaderType>()
			{
				messageType.headerType
			};

			var group = messageType.group;

			while (group != null)
			{
				// Inserting at the front puts outer groups first: header C in group B inside group
				// A gives [A, B, C], written as "A/B/C".
				headerTypes.Insert(0, group.headerType);
                
				group = group.group;
			}
			
			return headerTypes.ToArray();
		}

		public static string AsHeaderTypeString(this IEnumerable<HeaderType> headerTypes)
		{
			return string.Join("/", headerTypes.Select(x => x.name));
		}
		
		public static string GetFullHeaderTypeString(this MessageType messageType)
		{
			return GetFullHeaderTypeArray(messageType).AsHeaderTypeString();
		}
	}
}
