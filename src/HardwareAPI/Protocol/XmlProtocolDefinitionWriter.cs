/*
 * Turns a ProtocolDefinition into XML laid out the way the reader expects: a Protocol root whose
 * sections come in the order tags, header types, payload types, request types, response types,
 * usage patterns, each written only when it has entries. That order lets the reader resolve every
 * name and path it meets. Message types are nested into MessageTypeGroup elements by walking a
 * MessageTypeTree, and usage patterns refer to message types by their slash-joined header paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Valvalix.HardwareAPI.Protocol
{
	public class XmlProtocolDefinitionWriter : IProtocolDefinitionWriter
	{
		private void AppendTags(XmlElement element, IReadOnlyList<string> tags)
		{
			// With no tags the attribute is left out, which the reader turns back into an empty
			// list.
			if (tags.Count <= 0)
				return;
			
			// Tags are joined with a comma and a space; the reader splits on commas and trims, so
			// the spacing reads back cleanly.
			string tagsString = string.Join(", ", tags);
            
			element.SetAttribute("tags", tagsString);
		}

		private void CreateTagNode(XmlDocument document, Tag tag, XmlElement parentElement)
		{
			XmlElement tagElement = document.CreateElement("Tag");
            
			tagElement.SetAttribute("name", tag.name);
			// The communication type is written by enum name, which the reader parses with
			// Enum.TryParse.
			tagElement.SetAttribute("type", $"{tag.communicationType}");
			tagElement.SetAttribute("buffer", $"{tag.bufferLength}");

			parentElement.AppendChild(tagElement);
		}

		private void CreateHeaderTypeNode(XmlDocument document, HeaderType headerType, XmlElement parentElement)
		{
			XmlElement element = document.CreateElement("HeaderType");
            
			element.SetAttribute("name", headerType.name);
			// Written as four hex digits with a 0x prefix, so code 26 becomes "0x001A", which the
			// reader parses as hex because it contains an x.
			element.SetAttribute("code", $"0x{headerType.code:X4}");
			
			AppendTags(element, headerType.tags);

			parentElement.AppendChild(element);
		}

		private void CreateFieldNodes(XmlDocument document, MessageFields fields, XmlElement parentElement)
		{
			foreach (MessageField field in fields)
			{
				XmlElement fieldElement = document.CreateElement("MessageField");
                
				fieldElement.SetAttribute("name", field.name);
				fieldElement.SetAttribute("type", field.type.ToString());

				// discard is written only when true, since the reader defaults a missing one to
				// false.
				if (field.discard)
					fieldElement.SetAttribute("discard", "true");

				parentElement.AppendChild(fieldElement);
			}
		}

		private void CreatePayloadTypeNode(XmlDocument document, PayloadType payloadType, XmlElement parentElement)
		{
			XmlElement headerTypeElement = document.CreateElement("PayloadType");
            
			headerTypeElement.SetAttribute("name", payloadType.name);

			CreateFieldNodes(document, payloadType.fields, headerTypeElement);
            
			parentElement.AppendChild(headerTypeElement);
		}

		private void CreateMessageTypeNode(XmlDocument document, MessageType messageType, XmlElement parentElement)
		{
			XmlElement requestTypeElement = document.CreateElement("MessageType");
            
			requestTypeElement.SetAttribute("name", messageType.name);
			requestTypeElement.SetAttribute("header", messageType.headerType.name);

			// Zero padding is omitted; the reader defaults padding to 0.
			if (messageType.padding > 0)
				requestTypeElement.SetAttribute("padding", $"{messageType.padding}");

			// A positive fixedDataBytes is written as dataBytes; on reading, a type without fields
			// takes it as its fixed size, and a type with fields is checked against it.
			if (messageType.fixedDataBytes > 0)
				requestTypeElement.SetAttribute("dataBytes", $"{messageType.fixedDataBytes}");

			AppendTags(requestTypeElement, messageType.tags);
            
			CreateFieldNodes(document, messageType.fields, requestTypeElement);

			parentElement.AppendChild(requestTypeElement);
		}

		private void CreateUsagePatternNode(XmlDocument document, UsagePattern usagePattern,
			XmlElement parentElement)
		{
			XmlElement usagePatternElement = document.CreateElement("UsagePattern");

			if (usagePattern.hostMessageType != null)
			{
				usagePatternElement.SetAttribute("sends", usagePattern.hostMessageType.GetFullHeaderTypeString());
			}

			if (usagePattern.deviceMessageTypes.Count > 0)
			{
				// Several receive paths are joined with a comma and a space, as in "A/B, A/C",
				// matching the reader's comma split and trim.
				if (usagePattern.deviceMessageTypes.Count > 1)
				{
					string receivesString = string.Join(", ", usagePattern.deviceMessageTypes.Select(
						x => x.GetFullHeaderTypeString()));
					
					usagePatternElement.SetAttribute("receives", receivesString);
				}
				else
				{
					usagePatternElement.SetAttribute("receives", usagePattern.deviceMessageTypes[0].GetFullHeaderTypeString());
				}
			}

			AppendTags(usagePatternElement, usagePattern.tags);
			
			parentElement.AppendChild(usagePatternElement);
		}

		private void WriteMessageTypeTree(XmlDocument document, XmlElement parentElement, MessageTypeTree tree)
		{
            
			// The stack's top is the element that new nodes go under; it starts as the section
			// element.
			Stack<XmlElement> stack = new Stack<XmlElement>();
			stack.Push(parentElement);

			// Each group element is appended to the current top and then becomes the top until its
			// branch returns and pops it, so the XML nesting follows the group chain.
			tree.Traverse(
				//Before branch
				messageTypeGroup =>
				{
					XmlElement messageTypeGroupElement = document.CreateElement("MessageTypeGroup");
					messageTypeGroupElement.SetAttribute("header", messageTypeGroup.headerType.name);

					stack.Peek().AppendChild(messageTypeGroupElement);
					stack.Push(messageTypeGroupElement);
				},
				//Any leaf
				messageType =>
				{
					// Message types land under the innermost open group, or under the section
					// element at top level.
					CreateMessageTypeNode(document, messageType, stack.Peek());					
				},
				//Returning from branch
				() =>
				{
					stack.Pop();
				}
			);
		}

		public void Write(in ProtocolDefinition protocol, in Stream stream)
		{
			XmlDocument document = new XmlDocument();
			
			//Protocol
			XmlElement protocolElement = document.CreateElement("Protocol");
            
			//Tags
			if (protocol.tags.Count > 0)
			{
				XmlElement tagsElement = document.CreateElement("Tags");

				foreach (Tag tag in protocol.tags)
				{
					CreateTagNode(document, tag, tagsElement);
				}
                
				protocolElement.AppendChild(tagsElement);
			}
            
			//HeaderTypes
			if (protocol.headerTypes.Count > 0)
			{
				XmlElement headerTypesElement = document.CreateElement("HeaderTypes");

				foreach (HeaderType headerType in protocol.headerTypes)
				{
					CreateHeaderTypeNode(document, headerType, headerTypesElement);
				}
                
				protocolElement.AppendChild(headerTypesElement);
			}

			//PayloadTypes
			if (protocol.payloadTypes.Count > 0)
			{
				XmlElement payloadTypesElement = document.CreateElement("PayloadTypes");

				foreach (PayloadType payloadType in protocol.payloadTypes)
				{
					CreatePayloadTypeNode(document, payloadType, payloadTypesElement);
				}
                
				protocolElement.AppendChild(payloadTypesElement);
			}

			//RequestTypes
			if (protocol.hostMessageTypes.Count > 0)
			{
				MessageTypeTree messageTypeTree = new MessageTypeTree(protocol.hostMessageTypes);

				XmlElement requestTypesElement = document.CreateElement("RequestTypes");
				
				WriteMessageTypeTree(document, requestTypesElement, messageTypeTree);

				protocolElement.AppendChild(requestTypesElement);
			}
			
			//ResponseTypes
			if (protocol.deviceMessageTypes.Count > 0)
			{
				MessageTypeTree messageTypeTree = new MessageTypeTree(protocol.deviceMessageTypes);

				XmlElement responseTypesElement = document.CreateElement("ResponseTypes");
				
				WriteMessageTypeTree(document, responseTypesElement, messageTypeTree);

				protocolElement.AppendChild(responseTypesElement);
			}

			//UsagePatterns
			if (protocol.usagePatterns.Count > 0)
			{
				XmlElement usagePatternsElement = document.CreateElement("UsagePatterns");

				foreach (UsagePattern usagePattern in protocol.usagePatterns)
				{
					CreateUsagePatternNode(document, usagePattern, usagePatternsElement);
				}
				
				protocolElement.AppendChild(usagePatternsElement);
			}

			// The root is attached only after all sections have been appended to it.
			document.AppendChild(protocolElement);

			//Write to stream
			document.Save(stream);
		}
	}
}
