/*
 * Builds a full protocol definition from chained header-type providers and a set of generators. It
 * checks that the definition survives XML and JSON write-and-read, and that the XML reader accepts
 * a declaration, comments and a binary code. It also checks that builders reflect later additions,
 * that a message type clash names its path, and that protocol documents parse into node trees.
 * Describe flattens a definition into sorted text lines, so one string comparison can show that
 * two definitions match.
 */
using System.IO;
using System.Linq;
using Valvalix.HardwareAPI.Protocol;
using Xunit;

namespace Valvalix.Tests.Protocol
{
    public class ProtocolDefinitionTests
    {
        /// <summary>
        /// Each provider is built on the one before it (wakeup, then discovery, then controller and
        /// tool). Every generator writes into the same builder, which then produces the definition.
        /// </summary>
        internal static ProtocolDefinition Generate()
        {
            var wakeup = new WakeupHeaderTypeProvider();
            var discovery = new DiscoveryHeaderTypeProvider(wakeup);
            var controller = new ControllerHeaderTypeProvider(discovery);
            var tool = new ToolHeaderTypeProvider(discovery);
            // These are three motors and three encoders, each encoder reporting ANGLE and
            // VELOCITY, with per-motor temperature sensors and no error byte. The controller
            // message types are generated from them.
            var parameters = new ControllerParameters
            {
                errorByte = false,
                temperatureSensorLayout = TemperatureSensorLayout.PER_MOTOR,
                motorCount = 3,
                encoderCount = 3,
                encoderElements = new[] { "ANGLE", "VELOCITY" },
            };
            var builder = new ProtocolDefinitionBuilder();
            IProtocolDefinitionGenerator[] generators =
            {
                new FullHeaderTypeGenerator(new FullHeaderTypeProvider(controller, tool)),
                new DiscoveryMessageTypeGenerator(wakeup),
                new ControllerInfoMessageTypeGenerator(discovery),
                new ToolInfoMessageTypeGenerator(discovery),
                new ControllerMessageTypeGenerator(controller, parameters),
                new ToolMessageTypeGenerator(tool),
                new DiscoveryUsagePatternGenerator(discovery),
                new ControllerUsagePatternGenerator(controller),
                new ToolUsagePatternGenerator(tool),
            };
            foreach (var generator in generators)
            {
                generator.Generate(builder);
            }
            return builder.GetProtocolDefinition();
        }

        /// <summary>
        /// Each header type becomes an "H" line, each message type an "M" line and each usage
        /// pattern a "U" line. Sorting removes any order difference between writer and reader. The
        /// null-conditional covers usage patterns that have no host message.
        /// </summary>
        internal static string Describe(ProtocolDefinition definition) => string.Join("\n",
            definition.headerTypes.Select(h => $"H {h.name} {h.code}")
            .Concat(definition.hostMessageTypes.Concat(definition.deviceMessageTypes)
                .Select(m => $"M {m.name} {m.headerType.name} {string.Join(",", m.fields.Select(f => f.name + ":" + f.type))}"))
            .Concat(definition.usagePatterns.Select(u => $"U {u.hostMessageType?.name} {string.Join(",", u.deviceMessageTypes.Select(m => m.name))} {string.Join(",", u.tags)}"))
            .OrderBy(line => line));

        /// <summary>
        /// Reading from a fresh stream over the written bytes starts the reader at position 0,
        /// independent of the writer's stream.
        /// </summary>
        internal static ProtocolDefinition RoundTrip(ProtocolDefinition definition, IProtocolDefinitionWriter writer, IProtocolDefinitionReader reader)
        {
            var stream = new MemoryStream();
            writer.Write(definition, stream);
            return reader.Read(new MemoryStream(stream.ToArray()));
        }

        [Fact]
        public void GeneratedDefinitionSurvivesXmlRoundTrip()
        {
            var definition = Generate();
            // DEVICE_ID has code 11, which appears as 0x000B in the written XML.
            Assert.Contains(definition.headerTypes, h => h.name == "DEVICE_ID" && h.code == 11);
            Assert.Contains(definition.deviceMessageTypes, m => m.name == "TOOL_INFO");

            var read = RoundTrip(definition, new XmlProtocolDefinitionWriter(), new XmlProtocolDefinitionReader());

            Assert.Equal(Describe(definition), Describe(read));
        }
    
        [Fact]
        public void MessageTypeTreeNamesTheWholePathOfAClash()
        {
            // MESSAGE sits under the OUTER group with INNER as its header. CLASH sits in a group
            // nested under OUTER's header with INNER as that group's header. Building the tree is
            // expected to fail with a message naming that shared path.
            var tags = new string[0];
            var outer = new HeaderType("OUTER", 1, tags);
            var inner = new HeaderType("INNER", 2, tags);
            var leaf = new HeaderType("LEAF", 3, tags);
            var outerGroup = new MessageTypeGroup(outer);
            var message = new MessageType(outerGroup, "MESSAGE", inner, tags);
            var clash = new MessageType(new MessageTypeGroup(new MessageTypeGroup(outerGroup.headerType), inner), "CLASH", leaf, tags);

            var exception = Assert.ThrowsAny<System.Exception>(() => new MessageTypeTree(new[] { message, clash }));

            Assert.Contains("OUTER/[INNER]", exception.Message);
        }
    
        [Fact]
        public void JsonRoundTripEqualsXmlRoundTrip()
        {
            var definition = Generate();

            // The reader class name is spelled as it is declared.
            var json = RoundTrip(definition, new JsonProtocolDefinitionWriter(), new JsonProtocolDefinitiontReader());

            // The JSON result is compared with the XML round trip, not with the original
            // definition.
            Assert.Equal(Describe(RoundTrip(definition, new XmlProtocolDefinitionWriter(), new XmlProtocolDefinitionReader())), Describe(json));
            // This check ensures the compared descriptions include usage patterns and are not
            // equal merely because both are missing them.
            Assert.NotEmpty(json.usagePatterns);
        }

        [Fact]
        public void XmlDocumentWithADeclarationCommentsAndABinaryCodeIsRead()
        {
            var definition = Generate();
            var xml = new MemoryStream();
            new XmlProtocolDefinitionWriter().Write(definition, xml);
            // The byte order mark is trimmed so the added declaration comes first. The code 0x000B
            // is replaced with 0b1011, which is also 11, so the read definition must still match
            // the original.
            var text = "<?xml version=\"1.0\"?><!-- generated -->" + System.Text.Encoding.UTF8.GetString(xml.ToArray()).TrimStart('\uFEFF')
                .Replace("<HeaderTypes>", "<!-- headers --><HeaderTypes><!-- first -->").Replace("code=\"0x000B\"", "code=\"0b1011\"");

            var read = new XmlProtocolDefinitionReader().Read(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));

            Assert.Equal(Describe(definition), Describe(read));
        }

        [Fact]
        public void FixedDataSizeSurvivesBothRoundTrips()
        {
            // Describe leaves out fixed data sizes, so this test reads the value back directly
            // after each format.
            var builder = new ProtocolDefinitionBuilder();
            var header = new HeaderType("A", 1, new string[0]);
            builder.AddHeaderType(header);
            builder.AddDeviceMessageType(new MessageType("M", header, new string[0], fixedDataBytes: 4));
            var definition = builder.GetProtocolDefinition();

            Assert.Equal(4, RoundTrip(definition, new XmlProtocolDefinitionWriter(), new XmlProtocolDefinitionReader()).deviceMessageTypes.Single().fixedDataBytes);
            Assert.Equal(4, RoundTrip(definition, new JsonProtocolDefinitionWriter(), new JsonProtocolDefinitiontReader()).deviceMessageTypes.Single().fixedDataBytes);
        }

        [Fact]
        public void ReadersReadTwoDocumentsInARow()
        {
            var definition = Generate();
            var xml = new MemoryStream();
            new XmlProtocolDefinitionWriter().Write(definition, xml);
            var json = new MemoryStream();
            new JsonProtocolDefinitionWriter().Write(definition, json);
            IProtocolDefinitionReader xmlReader = new XmlProtocolDefinitionReader(), jsonReader = new JsonProtocolDefinitiontReader();

            foreach (var (reader, bytes) in new[] { (xmlReader, xml.ToArray()), (jsonReader, json.ToArray()) })
            {
                // The first result is discarded; the second read must still match, so a reader may
                // not carry state from one document into the next.
                reader.Read(new MemoryStream(bytes));
                Assert.Equal(Describe(definition), Describe(reader.Read(new MemoryStream(bytes))));
            }
        }

        [Fact]
        public void BuilderDefinitionFollowsLaterAdditions()
        {
            var builder = new ProtocolDefinitionBuilder();
            var header = new HeaderType("A", 1, new string[0]);
            builder.AddHeaderType(header);
            Assert.Single(builder.GetProtocolDefinition().headerTypes);

            builder.AddHeaderType(new HeaderType("B", 2, new string[0]));
            builder.AddDeviceMessageType(new MessageType("M", header, new string[0]));

            // A definition fetched after further additions includes them, here header types A and
            // B.
            Assert.Equal(2, builder.GetProtocolDefinition().headerTypes.Count);
            // After Clear, only the message added next remains.
            builder.Clear();
            builder.AddDeviceMessageType(new MessageType("M", header, new string[0]));
            Assert.Single(builder.GetProtocolDefinition().deviceMessageTypes);
        }
    
        [Fact]
        public void ProtocolDocumentsParseIntoNodeTrees()
        {
            var xml = new MemoryStream();
            new XmlProtocolDefinitionWriter().Write(Generate(), xml);
            var document = new System.Xml.XmlDocument();
            // A Tag element is inserted inside UsagePatterns, where it is not allowed. The rest of
            // the document is still expected to parse.
            document.LoadXml(System.Text.Encoding.UTF8.GetString(xml.ToArray()).Replace("<UsagePatterns>", "<UsagePatterns><Tag name=\"X\" />"));
            var xmlParser = new Valvalix.Models.NodeModel.Schemas.Protocol.ProtocolXmlDocumentParser();

            xmlParser.TryParse(document);

            var tree = xmlParser.output;
            // In the node tree the code stays text ("0x000B"), not a number.
            Assert.Contains(tree.GetAllNodes<Valvalix.Models.NodeModel.Schemas.Protocol.HeaderTypeNode>(), h => h.name == "DEVICE_ID" && h.code == "0x000B");
            Assert.Contains(tree.GetAllNodes<Valvalix.Models.NodeModel.Schemas.Protocol.MessageFieldNode>(), f => f.name == "DEVICE_ID" && f.type == "UINT_16");
            Assert.Contains(tree.GetAllNodes<Valvalix.Models.NodeModel.Schemas.Protocol.UsagePatternNode>(), u => u.sends == "DEVICE_WAKEUP");
            Assert.Contains(tree.GetAllNodes<Valvalix.Models.NodeModel.Schemas.Protocol.MessageTypeNode>(), m => m.name == "JOINT_ANGLES" && m.dataBytes == 12);
            Assert.Contains(xmlParser.errors, e => e.message.Contains("\"UsagePatterns\" cannot have children of type \"Tag\""));

            var jsonParser = new Valvalix.Models.NodeModel.Schemas.Protocol.ProtocolJsonDocumentParser();
            // The UsagePattern is placed directly under Protocol, which is expected to produce an
            // error. The HeaderType's code stays the text "10".
            jsonParser.TryParse(@"{ ""Protocol"": { ""children"": [
                { ""HeaderTypes"": { ""children"": [ { ""HeaderType"": { ""name"": ""WAKEUP"", ""code"": ""10"" } } ] } },
                { ""UsagePattern"": { ""sends"": ""WAKEUP"" } } ] } }");

            Assert.Equal("10", jsonParser.output.GetNode<Valvalix.Models.NodeModel.Schemas.Protocol.HeaderTypeNode>().code);
            Assert.Contains(jsonParser.errors, e => e.message.Contains("\"Protocol\" cannot have children of type \"UsagePattern\""));
        }
    }
}
