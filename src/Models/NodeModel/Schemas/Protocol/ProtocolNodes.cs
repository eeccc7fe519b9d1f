/*
 * The node classes form a tree whose shape is declared only through the AllowedParentTypes and
 * AllowedChildTypes attributes. ProtocolNode is the root, with the six section nodes below it, and
 * each section holds its item nodes. Properties shared by several node kinds are split into small
 * interfaces marked NodeProperty(true), which each class implements next to Node, IChildNode and
 * IParentNode. Container nodes carry just parent and children, while item nodes such as TagNode,
 * HeaderTypeNode, MessageFieldNode and UsagePatternNode carry parent plus scalar properties.
 * Groups may nest, so request and response types can form trees of any depth.
 */
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel.Schemas.Protocol
{
    // The nodes of a protocol document, in the format XmlProtocolDefinitionReader reads: a
    // Protocol of Tags, HeaderTypes, PayloadTypes, RequestTypes, ResponseTypes and UsagePatterns.

    [NodeProperty(true)]
    public interface INameProperty
    {
        /// <summary>
        /// Both item nodes and message types implement this, so code that reads names can treat
        /// them through one interface.
        /// </summary>
        string name { get; set; }
    }

    /// <summary>
    /// A type given by name, such as a tag's communication type or a field's data type.
    /// </summary>
    [NodeProperty(true)]
    public interface ITypeNameProperty
    {
        string type { get; set; }
    }

    [NodeProperty(true)]
    public interface IBufferProperty
    {
        int buffer { get; set; }
    }

    /// <summary>
    /// A header code, as written: decimal or 0x hexadecimal.
    /// </summary>
    [NodeProperty(true)]
    public interface ICodeProperty
    {
        /// <summary>
        /// Kept as the text as written, so "16" and "0x10" stay distinct strings here, and parsing
        /// into a byte happens wherever the code is used.
        /// </summary>
        string code { get; set; }
    }

    /// <summary>
    /// Tag names separated by commas.
    /// </summary>
    [NodeProperty(true)]
    public interface ITagsProperty
    {
        string tags { get; set; }
    }

    [NodeProperty(true)]
    public interface IHeaderProperty
    {
        string header { get; set; }
    }

    /// <summary>
    /// dataBytes and padding are plain ints and payload is a string; these classes store them
    /// without checking range or whether the named payload exists.
    /// </summary>
    [NodeProperty(true)]
    public interface IMessageLayoutProperties
    {
        int dataBytes { get; set; }
        int padding { get; set; }
        string payload { get; set; }
    }

    [NodeProperty(true)]
    public interface IDiscardProperty
    {
        /// <summary>
        /// A per-field flag; these classes only hold it, and its effect on reading or writing
        /// belongs to whatever consumes the tree.
        /// </summary>
        bool discard { get; set; }
    }

    /// <summary>
    /// The header path a pattern sends, and the header paths it receives separated by commas.
    /// </summary>
    [NodeProperty(true)]
    public interface IExchangeProperties
    {
        string sends { get; set; }
        string receives { get; set; }
    }

    /// <summary>
    /// The root implements no IChildNode, so it has no parent property, and it can only sit at the
    /// top of a tree.
    /// </summary>
    [AllowedChildTypes(typeof(TagsNode), typeof(HeaderTypesNode), typeof(PayloadTypesNode), typeof(RequestTypesNode), typeof(ResponseTypesNode), typeof(UsagePatternsNode))]
    public class ProtocolNode : Node, IParentNode
    {
        /// <summary>
        /// Typed as List&lt;Node&gt;, so the compiler accepts any node here; only the
        /// AllowedChildTypes attribute above narrows which kinds belong.
        /// </summary>
        public List<Node> children { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(TagNode))]
    public class TagsNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    [AllowedParentTypes(typeof(TagsNode))]
    public class TagNode : Node, IChildNode, INameProperty, ITypeNameProperty, IBufferProperty
    {
        /// <summary>
        /// Typed as Node rather than TagsNode, so the allowed parent is enforced by the attribute,
        /// not by the property type.
        /// </summary>
        public Node parent { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public int buffer { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(HeaderTypeNode))]
    public class HeaderTypesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    /// <summary>
    /// A leaf: it lists no allowed child types, and its tags refer to TagNode names by string.
    /// </summary>
    [AllowedParentTypes(typeof(HeaderTypesNode))]
    public class HeaderTypeNode : Node, IChildNode, INameProperty, ICodeProperty, ITagsProperty
    {
        public Node parent { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        public string tags { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(PayloadTypeNode))]
    public class PayloadTypesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    [AllowedParentTypes(typeof(PayloadTypesNode))]
    [AllowedChildTypes(typeof(MessageFieldNode))]
    public class PayloadTypeNode : Node, IChildNode, IParentNode, INameProperty
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Allowed under both a payload type and a message type, so fields can be declared in a
    /// reusable payload or directly inside one message.
    /// </summary>
    [AllowedParentTypes(typeof(PayloadTypeNode), typeof(MessageTypeNode))]
    public class MessageFieldNode : Node, IChildNode, INameProperty, ITypeNameProperty, IDiscardProperty
    {
        public Node parent { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool discard { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(MessageTypeNode), typeof(MessageTypeGroupNode))]
    public class RequestTypesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(MessageTypeNode), typeof(MessageTypeGroupNode))]
    public class ResponseTypesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    /// <summary>
    /// A group may sit inside another group, and its header applies to the message types below it.
    /// </summary>
    [AllowedParentTypes(typeof(RequestTypesNode), typeof(ResponseTypesNode), typeof(MessageTypeGroupNode))]
    [AllowedChildTypes(typeof(MessageTypeNode), typeof(MessageTypeGroupNode))]
    public class MessageTypeGroupNode : Node, IChildNode, IParentNode, IHeaderProperty
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
        public string header { get; set; }
    }

    /// <summary>
    /// Carries its own header and tags next to any group it sits in, and its fields come as
    /// MessageFieldNode children.
    /// </summary>
    [AllowedParentTypes(typeof(RequestTypesNode), typeof(ResponseTypesNode), typeof(MessageTypeGroupNode))]
    [AllowedChildTypes(typeof(MessageFieldNode))]
    public class MessageTypeNode : Node, IChildNode, IParentNode, INameProperty, IHeaderProperty, ITagsProperty, IMessageLayoutProperties
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
        public string name { get; set; }
        public string header { get; set; }
        public string tags { get; set; }
        public int dataBytes { get; set; }
        public int padding { get; set; }
        public string payload { get; set; }
    }

    [AllowedParentTypes(typeof(ProtocolNode))]
    [AllowedChildTypes(typeof(UsagePatternNode))]
    public class UsagePatternsNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public List<Node> children { get; set; }
    }

    /// <summary>
    /// A leaf with no children: the exchange it describes is given entirely by its string
    /// properties.
    /// </summary>
    [AllowedParentTypes(typeof(UsagePatternsNode))]
    public class UsagePatternNode : Node, IChildNode, IExchangeProperties, ITagsProperty
    {
        public Node parent { get; set; }
        public string sends { get; set; }
        public string receives { get; set; }
        public string tags { get; set; }
    }
}
