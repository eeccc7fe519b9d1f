/*
 * A named payload layout whose fields are wrapped in a MessageFields of kind Payload that points
 * back to this instance; both public constructors set the name through the private one first.
 */
namespace Valvalix.HardwareAPI.Protocol
{
	public class PayloadType : IPayloadType
	{
		#region Properties
		public string name { get; }
		public MessageFields fields { get; }
		#endregion

		#region Constructors
		private PayloadType(string name)
		{
			this.name = name;
		}
		
		public PayloadType(string name, params MessageField[] fields) : this(name)
		{
			this.fields = new MessageFields(MessageFieldsType.Payload, this, fields);
		}
		
		public PayloadType(string name, params (string fieldName, MessageDataType dataType)[] fields) : this(name)
		{
			this.fields = new MessageFields(MessageFieldsType.Payload, this, fields);
		}
		#endregion
	}
}
