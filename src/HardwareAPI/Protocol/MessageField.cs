/*
 * Describes one message field as a name, a MessageDataType and a discard flag. The main
 * constructor checks the type before storing anything; the shorter constructors set discard to
 * false, or to true with a null name.
 */
using System;

namespace Valvalix.HardwareAPI.Protocol
{
	public class MessageField
	{
		public string name;
		public MessageDataType type;
		public bool discard { get; }

		public MessageField(string name, MessageDataType type, bool discard)
		{
			// A type flagged as a data length specifier must have format class and sign bits equal
			// to integer plus unsigned, or ArgumentException is thrown.
			if (((uint)type & MessageDataTypeFlags.DATA_LENGTH_SPECIFIER) == MessageDataTypeFlags.DATA_LENGTH_SPECIFIER &&
			    ((uint)type & (MessageDataTypeMask.FORMAT_CLASS | MessageDataTypeMask.FORMAT_SIGN)) != (MessageDataTypeGroup.INTEGER | MessageDataTypeGroup.UNSIGNED))
			{
				throw new ArgumentException(
					$"{nameof(type)} must be an integer-class {nameof(MessageDataType)} when the DATA_LENGTH_SPECIFIER type flag is set.");
			}
			
			this.name = name;
			this.type = type;
			this.discard = discard;
		}

		public MessageField(string name, MessageDataType type) : this(name, type, false) { }

		/// <summary>
		/// Creates a discardable unnamed field, which will not be parameterized.
		/// </summary>
		public MessageField(MessageDataType type) : this(null, type, true) { }
	}
}
