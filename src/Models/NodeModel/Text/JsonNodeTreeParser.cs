/*
 * Reads a JSON document of nodes in two passes. First AdvanceReadState walks the tokens and
 * records, for each object that is a node, its type key (the property name it sits under), its
 * scalar properties as raw strings, and the index of its parent record; m_NodeStack tracks the
 * open objects, with -1 marking a wrapper object that only groups nodes. Then CreateNodes turns
 * each record into a Node through NodeParser and attaches it to the tree. For example
 * {"children":[{"Box":{"size":"1"}}]} yields one root record of type Box with the property (size,
 * 1).
 */
using Valvalix.Models.Physical;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Valvalix.Models.NodeModel.Text
{
    public abstract class JsonNodeTreeParser : NodeTreeParser<string>
    {
        public const string CHILD_ARRAY_KEY = "children";

        public const char VALUE_SEPARATOR = ',';
        public const string CONSTANT_PREFIX = "#";
        public const string VARIABLE_PREFIX = "$";
        public const LengthUnit IMPLICIT_LENGTH_UNIT = LengthUnit.Meters;
        public const AngleUnit IMPLICIT_ANGLE_UNIT = AngleUnit.Degrees;

        readonly NodeParser m_NodeParser;

        readonly Stack<int> m_NodeStack;
        readonly Stack<int> m_TempStack;

        /// <summary>
        /// A record is added when its object opens, before any of its descendants, so a parent's
        /// index is always lower than its children's.
        /// </summary>
        readonly List<(int parentNodeIndex, string tokenKey, List<(string key, string value)> properties)> m_NodeInputs;
        /// <summary>
        /// Aligned index for index with m_NodeInputs; a record that failed to parse holds null.
        /// </summary>
        readonly List<Node> m_Nodes;

        /// <summary>
        /// The last property name read; it decides whether an opening object is a node or a
        /// wrapper, and it keys each scalar.
        /// </summary>
        string m_PropertyName;

        public JsonNodeTreeParser() : this(new DefaultValueParseContext(VALUE_SEPARATOR, CONSTANT_PREFIX, VARIABLE_PREFIX, IMPLICIT_LENGTH_UNIT, IMPLICIT_ANGLE_UNIT)) { }

        public JsonNodeTreeParser(ValueParseContext valueParseContext)
            : base(valueParseContext, true)
        {
            m_NodeParser = new NodeParser(m_NodeFactoryProvider);

            m_NodeInputs = new List<(int parentNodeIndex, string tokenKey, List<(string key, string value)> properties)>();

            m_NodeStack = new Stack<int>();
            m_TempStack = new Stack<int>();

            m_Nodes = new List<Node>();
        }

        protected void AddWarning(JsonTextReader reader, string message) => AddWarning($"{message} ({reader.LineNumber},{reader.LinePosition})");

        protected void AddError(JsonTextReader reader, string message) => AddError($"{message} ({reader.LineNumber},{reader.LinePosition})");

        /// <summary>
        /// Returns the index of the innermost open node record, or -1 when none is open. Wrapper
        /// markers above it are moved to m_TempStack and pushed back afterwards, which restores
        /// their order and leaves m_TempStack empty again.
        /// </summary>
        protected int PeekParent()
        {
            while (m_NodeStack.Count > 0 && m_NodeStack.Peek() == -1)
            {
                m_TempStack.Push(m_NodeStack.Pop());
            }

            var parent = m_NodeStack.Count > 0 ? m_NodeStack.Peek() : -1;

            while (m_TempStack.Count > 0)
            {
                m_NodeStack.Push(m_TempStack.Pop());
            }

            return parent;
        }

        protected void AdvanceReadState(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    // An object with no current property name, such as the document root, or an
                    // entry of "children" is a wrapper; any other object is a node typed by its
                    // property name, so an object property such as "pos":{...} also becomes a
                    // child node of type pos.
                    if(string.IsNullOrWhiteSpace(m_PropertyName) || m_PropertyName == CHILD_ARRAY_KEY)
                    {
                        m_NodeStack.Push(-1);
                    }
                    else
                    {
                        // The parent is looked up before the push, so it is the enclosing node and
                        // not this one.
                        m_NodeInputs.Add((PeekParent(), m_PropertyName, new List<(string key, string value)>()));
                        m_NodeStack.Push(m_NodeInputs.Count - 1);
                    }
                    break;
                case JsonToken.StartArray:
                    // The entries of "children" are read as nodes; any other array, and
                    // constructors, are skipped whole and contribute nothing.
                    if(m_PropertyName != CHILD_ARRAY_KEY)
                    {
                        reader.Skip();
                    }
                    break;
                case JsonToken.StartConstructor:
                    reader.Skip();
                    break;
                case JsonToken.PropertyName:
                    m_PropertyName = reader.Value.ToString();
                    break;
                case JsonToken.Comment:
                    reader.Skip();
                    break;
                case JsonToken.EndObject:
                    // After a wrapper ends, the next object is the next entry of "children".
                    if(m_NodeStack.Count > 0 && m_NodeStack.Pop() == -1)
                    {
                        m_PropertyName = CHILD_ARRAY_KEY;
                    }
                    break;
                case JsonToken.EndArray:
                case JsonToken.EndConstructor:
                    break;
                default:
                    // A scalar value belongs to the innermost open node, keyed by the last
                    // property name. A scalar read outside any node throws, which TryParse
                    // reports.
                    m_NodeInputs[PeekParent()].properties.Add((m_PropertyName, reader.Value?.ToString()));
                    break;
            }
        }

        void CreateNodes()
        {
            // Records are handled in order, so m_Nodes[parentNodeIndex] is already filled when a
            // child is reached; for a parent that failed to parse it is null.
            foreach (var (parentNodeIndex, nodeType, properties) in m_NodeInputs)
            {
                if (m_NodeParser.TryParse((nodeType, properties)))
                {
                    m_Nodes.Add(m_NodeParser.output);

                    // A record without a parent is added as a root, any other as a child of its
                    // parent's node; the tree answers with an error code, turned into a message
                    // below.
                    var (canAdd, error) = parentNodeIndex > -1 ?
                         m_Tree.TryAddChildNode(m_NodeParser.output, m_Nodes[parentNodeIndex]) :
                         m_Tree.AddRootNode(m_NodeParser.output);

                    var parentType = parentNodeIndex > -1 ? m_NodeInputs[parentNodeIndex].tokenKey : null;

                    switch (error)
                    {
                        // This code produces no message.
                        case NodeTree.AddNodeError.FirstNodeParentIsNotNull:
                            break;
                        case NodeTree.AddNodeError.IsNotParentNode:
                            AddError($"A subtree of type \"{parentType}\" cannot have children.");
                            break;
                        case NodeTree.AddNodeError.IsNotChildNode:
                            AddError($"A subtree of type \"{nodeType}\" must be a root element.");
                            break;
                        case NodeTree.AddNodeError.ChildNotAllowed:
                            AddError($"A subtree of type \"{parentType}\" cannot have children of type \"{nodeType}\".");
                            break;
                        case NodeTree.AddNodeError.ParentNotAllowed:
                            AddError($"A subtree of type \"{nodeType}\" cannot have a parent of type \"{parentType}\".");
                            break;
                        case NodeTree.AddNodeError.IsChildNode:
                            AddError($"A subtree of type \"{nodeType}\" must have a valid parent element.");
                            break;
                    }
                }
                else
                {
                    m_Nodes.Add(null);
                }

                // NodeParser clears itself at the start of each TryParse, so its messages are
                // passed on here once per record, whether or not a node was built.
                AddFrom(m_NodeParser);
            }
        }

        /// <summary>
        /// Returns false only for text that is no document of nodes; nodes that fail are reported
        /// as errors and warnings.
        /// </summary>
        public override bool TryParse(string json)
        {
            // Resets the tree, stacks and records, so one instance can parse many documents in
            // turn.
            Clear();

            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                // Malformed text, or a value outside any node, is a parse error.
                try
                {
                    while (reader.Read())
                    {
                        AdvanceReadState(reader);
                    }
                }
                catch (System.Exception e) when (e is JsonReaderException || e is System.ArgumentOutOfRangeException)
                {
                    AddError(reader, e.Message);
                    return false;
                }
            }

            // Nodes are built only once the whole text has been read, so a reading error leaves
            // the tree empty.
            CreateNodes();
            return true;
        }

        /// <summary>
        /// m_TempStack needs no clearing because PeekParent always empties it.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            m_NodeParser.Clear();
            m_Nodes.Clear();
            m_NodeInputs.Clear();
            m_NodeStack.Clear();
            m_PropertyName = null;
        }
    }
}
