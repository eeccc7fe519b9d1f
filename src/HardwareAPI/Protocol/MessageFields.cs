/*
 * Holds the ordered fields of a message or payload, together with the kind of field set and the
 * payload type that declares them, and lets callers count, index and enumerate them. A
 * default-constructed struct has a null array: Count reports 0, the indexer throws
 * IndexOutOfRangeException, and the typed enumerator walks an empty array instead.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
	public struct MessageFields : IEnumerable<MessageField>
	{
		#region Properties

		public IPayloadType declaringType { get; }
		public MessageFieldsType type { get; }
		
		private MessageField[] args { get; }
		public int Count => args?.Length ?? 0;
		public MessageField this[int index]
		{
			get
			{
				if (args != null)
					return args[index];
				else
					throw new System.IndexOutOfRangeException();
			}
		}
		#endregion

		/// <summary>
		/// Constructor for a structured message
		/// </summary>
		internal MessageFields(MessageFieldsType type,
			IPayloadType declaringType, params MessageField[] args)
		{
			this.type = type;
			this.declaringType = declaringType;
			// A null params array is stored as an empty one.
			this.args = args ?? new MessageField[0];
		}
		
		/// <summary>
		/// Constructor for a structured message
		/// </summary>
		internal MessageFields(MessageFieldsType type,
			IPayloadType declaringType, params (string fieldName, MessageDataType dataType)[] args)
		{
			this.type = type;
			this.declaringType = declaringType;
			this.args = new MessageField[args != null ? args.Length : 0];

			for (int i = 0; i < args.Length; i++)
			{
				this.args[i] = new MessageField(args[i].fieldName, args[i].dataType);
			}
		}
		
		public IEnumerator<MessageField> GetEnumerator()
		{
			// The cast to IEnumerable lets ?? fall back to s_Empty when args is null.
			return ((IEnumerable<MessageField>) args ?? s_Empty).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return args.GetEnumerator();
		}
		
		private static readonly MessageField[] s_Empty = new MessageField[] {};
	}
}
