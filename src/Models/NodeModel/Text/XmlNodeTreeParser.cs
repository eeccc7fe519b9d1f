/*
 * Builds a node tree from an XmlDocument by walking it depth first from the document node. Each
 * element goes through XmlNodeParser, and the resulting node is added as a child of the node built
 * for its parent element, looked up in m_Nodes, or as a root when there is none; tree error codes
 * become messages. Each node visited also adds a line, indented by depth, to a debug string.
 * Parsing succeeds when at least one node reached the tree.
 */
using Valvalix.Models.Physical;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Valvalix.Models.NodeModel.Text
{
    public class XmlNodeTreeParser : NodeTreeParser<XmlDocument>
    {
        public const char VALUE_SEPARATOR = ',';
        public const string CONSTANT_PREFIX = "#";
        public const string VARIABLE_PREFIX = "$";
        public const LengthUnit IMPLICIT_LENGTH_UNIT = LengthUnit.Meters;
        public const AngleUnit IMPLICIT_ANGLE_UNIT = AngleUnit.Degrees;

        /// <summary>
        /// Lets a child element find the node built for its parent; the pre-order walk handles
        /// every parent before its children.
        /// </summary>
        Dictionary<XmlNode, Node> m_Nodes;

        XmlNodeParser m_NodeParser;

        /// <summary>
        /// Collects the lines read back through GetDebugString; it is emptied by Clear.
        /// </summary>
        StringBuilder m_DebugStringBuilder;

        public XmlNodeTreeParser() : this(new DefaultValueParseContext(VALUE_SEPARATOR, CONSTANT_PREFIX, VARIABLE_PREFIX, IMPLICIT_LENGTH_UNIT, IMPLICIT_ANGLE_UNIT)) { }

        public XmlNodeTreeParser(ValueParseContext valueParseContext) : base(valueParseContext)
        {
            m_NodeParser = new XmlNodeParser(new NodeParser(m_NodeFactoryProvider));
            m_Nodes = new Dictionary<XmlNode, Node>();

            m_DebugStringBuilder = new StringBuilder();
        }

        public string GetDebugString() => m_DebugStringBuilder.ToString();

        void AppendLine(string line)
        {
            m_DebugStringBuilder.AppendLine(line);
        }

        void AppendLine(int depth, string line)
        {
            // Indents by two spaces per level of depth.
            m_DebugStringBuilder.AppendLine(string.Empty.PadRight(depth * 2, ' ') + line);
        }

        void AppendNodeLine(int depth, XmlNode node)
        {
            AppendLine(depth, $"{string.Empty.PadRight(depth * 2, ' ')}{nameof(XmlNode.NodeType)}: {node.NodeType}");
        }

        /// <summary>
        /// Writes node type and name, plus each attribute as name="value" when the node has an
        /// attribute collection.
        /// </summary>
        void AppendElementNodeLine(int depth, XmlNode node)
        {
            AppendLine(depth, $"{nameof(XmlNode.NodeType)}: {node.NodeType}, {nameof(XmlNode.Name)}: {node.Name}{(node.Attributes == null ? string.Empty : $", {nameof(XmlNode.Attributes)}: {node.Attributes.Count} {{{string.Join(", ", node.Attributes.Cast<XmlAttribute>().Select(a => a.Name + "=\"" + a.Value + "\""))}}}")}");
        }

        public override bool TryParse(XmlDocument document)
        {
            Clear();

            ParseNodes(document);

            // Returns false when no node reached the tree, whatever messages were reported.
            return m_Tree.count > 0;
        }

        void ParseNodes(XmlNode node, int depth = 0)
        {
            switch (node.NodeType)
            {
                case XmlNodeType.Element:

                    AppendElementNodeLine(depth, node);

                    if( m_NodeParser.TryParse(node))
                    {
                        m_Nodes.Add(node, m_NodeParser.output);
                        // An element whose parent failed to parse, or that sits directly under the
                        // document, has no entry in m_Nodes and is added as a root, so a child of
                        // a failed element is handled like a top-level one.
                        var (canAdd, error) = m_Nodes.TryGetValue(node.ParentNode, out var parent) ?
                              m_Tree.TryAddChildNode(m_NodeParser.output, parent) :
                              m_Tree.AddRootNode(m_NodeParser.output);


                        switch (error)
                        { 
                            case NodeTree.AddNodeError.FirstNodeParentIsNotNull:
                                break;
                            case NodeTree.AddNodeError.IsNotParentNode:
                                AddError($"An element of type \"{node.ParentNode.Name}\" cannot have children.");
                                break;
                            case NodeTree.AddNodeError.IsNotChildNode:
                                AddError($"An element of type \"{node.Name}\" must be a root element.");
                                break;
                            case NodeTree.AddNodeError.ChildNotAllowed:
                                AddError($"An element of type \"{node.ParentNode.Name}\" cannot have children of type \"{node.Name}\".");
                                break;
                            case NodeTree.AddNodeError.ParentNotAllowed:
                                AddError($"An element of type \"{node.Name}\" cannot have a parent of type \"{node.ParentNode.Name}\".");
                                break;
                            case NodeTree.AddNodeError.IsChildNode:
                                AddError($"An element of type \"{node.Name}\" must have a valid parent element.");
                                break;
                        }
                    }

                    // Messages are passed on for elements that failed as well as for those that
                    // were built.
                    AddFrom(m_NodeParser);
                    break;
                // Text is read by XmlNodeParser as its element's value and gets no line here.
                case XmlNodeType.Text:
                    break;
                // Other node types, such as the document itself, declarations and comments, are
                // only logged.
                default:
                    AppendNodeLine(depth, node);
                    break;
            }

            depth++;

            // Children are walked for every node type, so elements below the document node are
            // reached.
            foreach(XmlNode childNode in node.ChildNodes)
            {
                ParseNodes(childNode, depth);
            }
        }

        /// <summary>
        /// Resets the element map and debug text along with the tree, so each call starts from
        /// nothing.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            m_Tree.Clear();
            m_Nodes.Clear();
            m_DebugStringBuilder.Clear();
            m_Errors.Clear();
        }
    }
}
