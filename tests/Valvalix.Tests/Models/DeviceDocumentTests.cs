/*
 * Parses one device description written in both XML and JSON and checks both results with one
 * shared assertion, so the two parsers must build the same tree. Both forms include an Arm element
 * under Frames that the parsers are expected to reject with an error, not an exception. The last
 * test checks that a Name is placed inside a Version node, and that only constraint attributes
 * count toward a node class's parent constraints.
 */
using System.Linq;
using System.Xml;
using Valvalix.Models.NodeModel;
using Valvalix.Models.NodeModel.Schemas.Device;
using Xunit;

namespace Valvalix.Tests.Models
{
    public class DeviceDocumentTests
    {
        /// <summary>
        /// The base frame has a literal length ("10 cm"), a "$" variable angle and a child frame.
        /// The tip's d is the "#" symbol "reach".
        /// </summary>
        internal const string XML = @"<Device>
  <Name>Arm</Name>
  <Frames>
    <Frame symbol=""base"" d=""10 cm"" r=""0"" theta=""$a0"" alpha=""90"">
      <Frame symbol=""tip"" d=""#reach"" r=""0"" theta=""0"" alpha=""0"" />
    </Frame>
    <Arm role=""0"" />
  </Frames>
</Device>";

        /// <summary>
        /// In JSON, element names become keys, attributes become properties, child elements go in
        /// "children" and element text goes in "value". Attributes that AssertTree never reads are
        /// left out.
        /// </summary>
        internal const string JSON = @"{ ""Device"": {
  ""children"": [
    { ""Name"": { ""value"": ""Arm"" } },
    { ""Frames"": { ""children"": [
      { ""Frame"": { ""symbol"": ""base"", ""children"": [
          { ""Frame"": { ""symbol"": ""tip"", ""d"": ""#reach"" } }
        ], ""d"": ""10 cm"", ""theta"": ""$a0"" } },
      { ""Arm"": { ""role"": ""0"" } }
    ] } }
  ] } }";

        /// <summary>
        /// Shared by both formats. "10 cm" must read back as 0.1 m to 6 decimals, the tip must be
        /// nested under base, and the Arm element must be absent from the tree but named in the
        /// errors.
        /// </summary>
        static void AssertTree(INodeTree tree, System.Collections.Generic.IEnumerable<(System.DateTime timestamp, string message)> errors)
        {
            Assert.Equal("Arm", tree.GetNode<NameNode>().value);
            var frames = tree.GetAllNodes<FrameNode>().ToList();
            Assert.Equal(new[] { "base", "tip" }, frames.Select(f => f.symbol));
            Assert.Same(frames[0], frames[1].parent);
            Assert.Equal(0.1, ((IValueExpression<Valvalix.Models.Physical.Length>)frames[0].d).value.Value.meters, 6);
            Assert.Equal(ExpressionResolutionClass.Variable, frames[0].theta.resolutionClass);
            Assert.Equal("reach", ((ISymbolicExpression)frames[1].d).symbol);
            Assert.Empty(tree.GetAllNodes<ArmNode>());
            Assert.Contains(errors, e => e.message.Contains("Arm"));
        }

        [Fact]
        public void XmlDocumentParsesIntoNodeTree()
        {
            var parser = new DeviceXmlDocumentParser();
            var document = new XmlDocument();
            document.LoadXml(XML);

            // The return value is not checked, because the Arm error is expected; the tree is
            // inspected anyway.
            parser.TryParse(document);

            AssertTree(parser.output, parser.errors);
        }

        [Fact]
        public void JsonDocumentParsesIntoNodeTree()
        {
            var parser = new DeviceJsonDocumentParser();

            parser.TryParse(JSON);

            AssertTree(parser.output, parser.errors);

            // Text that is no document, or a value outside any node, is a parse error.
            Assert.False(parser.TryParse("{ \"Device\": ] }"));
            Assert.NotEmpty(parser.errors);
            // A bare number at the top level is a value outside any node.
            Assert.False(parser.TryParse("3"));
        }

        /// <summary>
        /// Only AllowedParentTypes is a constraint here; the Description attribute is not, which is
        /// why a single parent constraint is expected below.
        /// </summary>
        [System.ComponentModel.Description("A node class may carry attributes that are no constraints.")]
        [AllowedParentTypes(typeof(DeviceNode))]
        public class NoteNode : Node, IChildNode
        {
            public Node parent { get; set; }
        }

        [Fact]
        public void VersionTakesANameAndConstraintsComeFromTheirAttributesAlone()
        {
            var parser = new DeviceXmlDocumentParser();
            var document = new XmlDocument();
            document.LoadXml(@"<Device><Version alt=""beta""><Name>Beta</Name></Version></Device>");

            parser.TryParse(document);

            Assert.IsType<VersionNode>(parser.output.GetNode<NameNode>().parent);
            Assert.Single(new NodeConstraintLookup(typeof(NoteNode)).parentTypeConstraints);
        }
    }
}
