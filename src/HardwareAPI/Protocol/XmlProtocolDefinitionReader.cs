/*
 * Builds a ProtocolDefinition from protocol XML. Read resets the builder and lookups, loads the
 * document, and walks the children of the Protocol root in document order. Each section goes to a
 * reader method that passes every built item to a builder callback. Tags, header types and payload
 * types are recorded by name, and request and response types by full header path, so later
 * elements can refer to earlier ones; a reference resolves only if its target was read before it.
 * Elements lacking required attributes are mostly skipped silently, while unknown references and
 * duplicate names throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Valvalix.HardwareAPI.Protocol
{
	public class XmlProtocolDefinitionReader : IProtocolDefinitionReader
	{
		private ProtocolDefinitionBuilder m_Builder;
		/// <summary>
		/// Scratch list shared by all ReadMessageFields calls; it is cleared on entry and copied
		/// out with ToArray, so each returned array is independent.
		/// </summary>
		private List<MessageField> m_MessageFields;
		private Dictionary<string, Tag> m_Tags;
		private Dictionary<string, HeaderType> m_HeaderTypes;
		private Dictionary<string, PayloadType> m_PayloadTypes;
		/// <summary>
		/// Both path-keyed maps hold message types under their outermost-first header path; they
		/// are filled while message sections are read, then looked up when usage patterns are read.
		/// </summary>
		private Dictionary<HeaderType[], MessageType> m_RequestTypes;
		private Dictionary<HeaderType[], MessageType> m_ResponseTypes;

		public XmlProtocolDefinitionReader()
		{
			// One comparer serves both path maps; with default array equality, a freshly split
			// path would compare by reference and never find its entry.
			HeaderTypeArrayComparer comparer = new HeaderTypeArrayComparer();
			m_Builder = new ProtocolDefinitionBuilder();
			m_MessageFields = new List<MessageField>();
			m_Tags = new Dictionary<string, Tag>();
			m_HeaderTypes = new Dictionary<string, HeaderType>();
			m_PayloadTypes = new Dictionary<string, PayloadType>();
			m_RequestTypes = new Dictionary<HeaderType[], MessageType>(comparer);
			m_ResponseTypes = new Dictionary<HeaderType[], MessageType>(comparer);
		}

		private MessageField[] ReadMessageFields(XmlElement element)
		{
			if (element.ChildNodes.Count <= 0)
				return new MessageField[0];
			
			m_MessageFields.Clear();
			
			foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
			{
				// Children that are not MessageField, or that lack a name or type attribute, are
				// skipped without error.
				if (node.Name != "MessageField")
					continue;

				if (!node.HasAttribute("name"))
					continue;
				
				string name = node.GetAttribute("name");

				if (!node.HasAttribute("type"))
					continue;
				
				// Enum.Parse throws for type text that names no MessageDataType member.
				MessageDataType dataType = (MessageDataType) Enum.Parse(typeof(MessageDataType), node.GetAttribute("type"));

				bool discard = false;
				
				if (node.HasAttribute("discard"))
					discard = bool.Parse(node.GetAttribute("discard"));
				
				MessageField field = new MessageField(name, dataType, discard);

				m_MessageFields.Add(field);
			}

			return m_MessageFields.ToArray();
		}

		private List<string> ReadTags(XmlElement element)
		{
			List<string> tags = new List<string>();

			if (element.HasAttribute("tags"))
			{
				// Splits on commas and trims each piece, so " a, b" gives ["a", "b"].
				tags.AddRange(element.GetAttribute("tags").Split(',').Select(x => x.Trim()));
			}

			return tags;
		}

		private void ReadUsagePattern(XmlElement usagePatternElement, Action<UsagePattern> add)
		{
			MessageType messageType;

			if (usagePatternElement.HasAttribute("sends"))
			{
				// sends holds header names joined by slashes, outermost first, as in "A/B"; an
				// unknown name or path throws KeyNotFoundException from the dictionary indexer.
				HeaderType[] headerTypes = usagePatternElement.GetAttribute("sends").Split('/').Select(x => m_HeaderTypes[x]).ToArray();
				messageType = m_RequestTypes[headerTypes];
			}
			else
			{
				messageType = null;
			}

			List<MessageType> messageReceiveTypes = new List<MessageType>();

			if (usagePatternElement.HasAttribute("receives"))
			{
				// receives is a comma list of such paths; each is trimmed before splitting and
				// must name a response type.
				string[] messageReceiveTypeStrings = usagePatternElement.GetAttribute("receives").Split(',');

				foreach (string messageReceiveTypeString in messageReceiveTypeStrings)
				{
					HeaderType[] headerTypes = messageReceiveTypeString.Trim().Split('/').Select(x => m_HeaderTypes[x]).ToArray();
					messageReceiveTypes.Add(m_ResponseTypes[headerTypes]);
				}
			}

			List<string> tags = ReadTags(usagePatternElement);

			UsagePattern pattern;

			if (messageType == null)
			{
				// Without sends, the pattern is built from the first receive path alone.
				pattern = UsagePattern.ArbitraryReceive(messageReceiveTypes[0], tags);
			}
			else
			{
				// The number of receive paths picks the pattern: none gives send only, one gives a
				// single reply, and more give an indeterminate reply.
				switch (messageReceiveTypes.Count)
				{
					case 0:
						pattern = UsagePattern.SendOnly(messageType, tags);
						break;
					case 1:
						pattern = UsagePattern.SendReceive(messageType, messageReceiveTypes[0], tags);
						break;
					default:
						pattern = UsagePattern.IndeterminateSendReceive(messageType, messageReceiveTypes.ToArray(), tags);
						break;
				}
			}

			add(pattern);
		}

		private void ReadTag(XmlElement headerTypeElement, Action<Tag> add)
		{
			// A tag needs a name, a type naming a CommunicationType and an integer buffer; if any
			// of these is missing or unparsable, the element is dropped silently.
			if (!headerTypeElement.HasAttribute("name"))
				return;
			
			string name = headerTypeElement.GetAttribute("name");

			if (!headerTypeElement.HasAttribute("type"))
				return;
			
			if (!Enum.TryParse<CommunicationType>(headerTypeElement.GetAttribute("type"), out CommunicationType type))
				return;

			// GetAttribute returns an empty string for a missing buffer attribute, so TryParse
			// fails and the tag is skipped.
			if (!int.TryParse(headerTypeElement.GetAttribute("buffer"), out int bufferLength))
				return;
			
			Tag tag = new Tag(name, type, bufferLength);
			m_Tags.Add(name, tag);
			
			add(tag);
		}

		private void ReadHeaderType(XmlElement headerTypeElement, Action<HeaderType> add)
		{
			if (!headerTypeElement.HasAttribute("name"))
				return;
			
			string name = headerTypeElement.GetAttribute("name");

			if (!headerTypeElement.HasAttribute("code"))
				return;
			
			string codeString = headerTypeElement.GetAttribute("code");
			byte code;
			
			// The code text chooses its base: with an x it is hex, so "0x1A" gives 26; with a b it
			// is binary; otherwise it is decimal. Anything above 255 throws OverflowException.
			if (codeString.Contains("x"))
			{
				code = Convert.ToByte(codeString, 16);
			}
			else if (codeString.Contains("b"))
			{
				// The 'b' marks the binary form, as in "0b1011", and is no digit.
				code = Convert.ToByte(codeString.Replace("b", ""), 2);
			}
			else
			{
				code = byte.Parse(codeString);
			}

			List<string> tags = ReadTags(headerTypeElement);
			
			HeaderType headerType = new HeaderType(name, code, tags);
			m_HeaderTypes.Add(name, headerType);
			
			add(headerType);
		}

		private void ReadPayloadType(XmlElement payloadTypeElement, Action<PayloadType> add)
		{
			if (!payloadTypeElement.HasAttribute("name"))
				return;
			
			string name = payloadTypeElement.GetAttribute("name");
			MessageField[] fields = ReadMessageFields(payloadTypeElement);

			PayloadType payloadType = new PayloadType(name, fields);
			m_PayloadTypes.Add(name, payloadType);
			
			add(payloadType);
		}

		private void ReadMessageType(XmlElement messageTypeElement, Action<MessageType> add, MessageTypeGroup group)
		{
			if (!messageTypeElement.HasAttribute("name"))
				return;
			
			string name = messageTypeElement.GetAttribute("name");
			
			if (!messageTypeElement.HasAttribute("header"))
				return;
			
			string headerTypeName = messageTypeElement.GetAttribute("header");

			// Unlike a missing attribute, an unknown header name throws; the header must be
			// declared in an earlier HeaderTypes section.
			if (!m_HeaderTypes.TryGetValue(headerTypeName, out HeaderType header))
				throw new Exception($"Header '{headerTypeName}' not defined.");

			uint? dataBytesQueried = null;
			
			if (messageTypeElement.HasAttribute("dataBytes"))
				dataBytesQueried = uint.Parse(messageTypeElement.GetAttribute("dataBytes"));

			uint padding = 0;
			
			if (messageTypeElement.HasAttribute("padding"))
				padding = uint.Parse(messageTypeElement.GetAttribute("padding"));

			List<string> tags = ReadTags(messageTypeElement);
			
			MessageField[] fields = ReadMessageFields(messageTypeElement);
			
			MessageType messageType;

			// Three shapes follow: a payload reference, which allows no inline fields and ignores
			// padding; a fixed byte count when there are no fields but dataBytes is set; otherwise
			// a field list with padding.
			if (messageTypeElement.HasAttribute("payload"))
			{
				if (fields.Length != 0)
					throw new NotSupportedException("A message type cannot define both a payload and custom fields.");
					
				string payloadTypeName = messageTypeElement.GetAttribute("payload");

				if (m_PayloadTypes.TryGetValue(payloadTypeName, out PayloadType payload))
				{
					messageType = new MessageType(group: @group, name: name, headerType: header, tags: tags, payloadType: payload);
				}
				else
				{
					throw new Exception($"Payload '{payloadTypeName}' not defined.");
				}
			}
			else if (fields.Length == 0 && dataBytesQueried.HasValue)
			{
				messageType = new MessageType(group: @group, name: name, headerType: header, tags: tags, fixedDataBytes: dataBytesQueried.Value, padding: padding);
			}
			else
			{
				messageType = new MessageType(group: @group, name: name, headerType: header, tags: tags, padding: padding, fields: fields);
			}

			// Without fields, dataBytes is the message's fixed size; otherwise it is checked against
			// the fixedDataBytes computed for the type.
			if (dataBytesQueried.HasValue)
				Assert.MessageLengthIsSufficient(messageType.fixedDataBytes, (int) dataBytesQueried, "Message");
			
			add(messageType);
		}

		private void ReadMessageTypes(XmlElement element, Action<MessageType> add, MessageTypeGroup group)
		{
			// Children may be message types or nested groups, which recurse back here with a
			// deeper group; other element names are ignored.
			foreach (XmlElement childNode in element.ChildNodes.OfType<XmlElement>())
			{
				switch (childNode.Name)
				{
					case "MessageType":
						ReadMessageType(childNode, add, group);
						break;
					case "MessageTypeGroup":
						ReadMessageTypeGroup(childNode, add, group);
						break;
				}
			}
		}

		private void ReadMessageTypeGroup(XmlElement groupElement, Action<MessageType> add, MessageTypeGroup group)
		{
			// A group without a header attribute, or one naming an unknown header, is skipped
			// along with all its children, unlike a message type, which throws.
			if (!groupElement.HasAttribute("header"))
				return;
			
			string headerTypeName = groupElement.GetAttribute("header");

			if (!m_HeaderTypes.TryGetValue(headerTypeName, out HeaderType header))
				return;
				
			// The new group links to the enclosing one, which is null at top level, so the nesting
			// depth becomes the header path.
			group = new MessageTypeGroup(group, header);

			ReadMessageTypes(groupElement, add, group);
		}

		/// <summary>
		/// This overload reads Tag child elements; the one-argument ReadTags reads a tags attribute
		/// instead.
		/// </summary>
		private void ReadTags(XmlElement element, Action<Tag> add)
		{
			foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
			{
				if (node.Name != "Tag")
					continue;

				ReadTag(node, add);
			}
		}

		private void ReadHeaderTypes(XmlElement element, Action<HeaderType> add)
		{
			foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
			{
				if (node.Name != "HeaderType")
					continue;

				ReadHeaderType(node, add);
			}
		}

		private void ReadPayloadTypes(XmlElement element, Action<PayloadType> add)
		{
			foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
			{
				if (node.Name != "PayloadType")
					continue;

				ReadPayloadType(node, add);
			}
		}

		private void ReadUsagePatterns(XmlElement element, Action<UsagePattern> add)
		{
			foreach (XmlElement node in element.ChildNodes.OfType<XmlElement>())
			{
				if (node.Name != "UsagePattern")
					continue;
				
				ReadUsagePattern(node, add);
			}
		}

		public ProtocolDefinition Read(in Stream stream)
		{
			// A new builder and empty name lookups, so each call builds a new definition.
			m_Builder = new ProtocolDefinitionBuilder();
			m_Tags.Clear();
			m_HeaderTypes.Clear();
			m_PayloadTypes.Clear();
			m_RequestTypes.Clear();
			m_ResponseTypes.Clear();
            
			XmlDocument document = new XmlDocument();
			// A null resolver keeps external resources such as DTDs from being resolved while
			// loading.
			document.XmlResolver = null;
			
			// Only a document whose root element is Protocol is read. Otherwise nothing is added
			// after the builder was cleared.
			document.Load(stream);

			//The root element must be Protocol
			if (document.DocumentElement is XmlElement protocolElement && protocolElement.Name == "Protocol")
			{
				//Iterate over and read child elements
				foreach (XmlElement element in protocolElement.ChildNodes.OfType<XmlElement>())
				{
					// Sections are handled in the order they appear, so RequestTypes and
					// ResponseTypes must follow HeaderTypes and PayloadTypes, and UsagePatterns
					// must follow both; other element names are ignored.
					switch (element.Name)
					{
						case "Tags":
							ReadTags(element, m_Builder.AddTag);
							break;
						case "HeaderTypes":
							ReadHeaderTypes(element, m_Builder.AddHeaderType);
							break;
						case "PayloadTypes":
							ReadPayloadTypes(element, m_Builder.AddPayloadType);
							break;
						case "RequestTypes":
							ReadMessageTypes(element,
								m =>
								{
									// Two request types with the same header path throw here,
									// since paths are the keys.
									m_RequestTypes.Add(m.GetFullHeaderTypeArray(), m);	//Needed for usage patterns
									m_Builder.AddHostMessageType(m);
								}, null);
							break;
						case "ResponseTypes":
							ReadMessageTypes(element,
								m =>
								{
									m_ResponseTypes.Add(m.GetFullHeaderTypeArray(), m);	//Needed for usage patterns
									m_Builder.AddDeviceMessageType(m);
								}, null);
							break;
						case "UsagePatterns":
							ReadUsagePatterns(element, m_Builder.AddUsagePattern);
							break;
					}
				}
			}
            
			//Construct protocol from builder
			return m_Builder.GetProtocolDefinition();
		}
	}
}
