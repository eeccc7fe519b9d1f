/*
 * Wires the protocol schema into the text parsers. The JSON and XML parser subclasses each
 * override the two registration hooks and hand themselves to ProtocolParserSetupUtility, so both
 * input kinds get the same setters and factories. Setters are registered per property interface
 * and factories per concrete protocol node type.
 */
using System.Xml;

namespace Valvalix.Models.NodeModel.Schemas.Protocol
{
    /// <summary>
    /// Sets up a JSON parser through ProtocolParserSetupUtility.
    /// </summary>
    public class ProtocolJsonDocumentParser : Text.JsonNodeTreeParser
    {
        /// <summary>
        /// The generic argument is the parser's input type: string here for JSON, XmlDocument in
        /// the XML parser below.
        /// </summary>
        protected override void DefineDefaultSetters()
        {
            ProtocolParserSetupUtility.DefineDefaultSetters<string>(this);
        }

        protected override void DefineDefaultFactories()
        {
            ProtocolParserSetupUtility.DefineDefaultFactories<string>(this);
        }
    }

    public class ProtocolXmlDocumentParser : Text.XmlNodeTreeParser
    {
        protected override void DefineDefaultSetters()
        {
            ProtocolParserSetupUtility.DefineDefaultSetters<XmlDocument>(this);
        }

        protected override void DefineDefaultFactories()
        {
            ProtocolParserSetupUtility.DefineDefaultFactories<XmlDocument>(this);
        }
    }

    /// <summary>
    /// Registers the setters and factories for the protocol node types on a parser of either input
    /// kind.
    /// </summary>
    public class ProtocolParserSetupUtility
    {
        /// <summary>
        /// Setters are defined per property interface, not per node class, so every protocol node
        /// implementing one of these interfaces shares its setter.
        /// </summary>
        public static void DefineDefaultSetters<TInput>(Text.NodeTreeParser<TInput> parser)
        {
            parser.DefineSetter<INameProperty>();
            parser.DefineSetter<ITypeNameProperty>();
            parser.DefineSetter<IBufferProperty>();
            parser.DefineSetter<ICodeProperty>();
            parser.DefineSetter<ITagsProperty>();
            parser.DefineSetter<IHeaderProperty>();
            parser.DefineSetter<IMessageLayoutProperties>();
            parser.DefineSetter<IDiscardProperty>();
            parser.DefineSetter<IExchangeProperties>();
        }

        /// <summary>
        /// Both parsers share this list, so a node type added here becomes available to JSON and
        /// XML input alike, and one left out is missing from both.
        /// </summary>
        public static void DefineDefaultFactories<TInput>(Text.NodeTreeParser<TInput> parser)
        {
            parser.DefineFactory<ProtocolNode>();
            parser.DefineFactory<TagsNode>();
            parser.DefineFactory<TagNode>();
            parser.DefineFactory<HeaderTypesNode>();
            parser.DefineFactory<HeaderTypeNode>();
            parser.DefineFactory<PayloadTypesNode>();
            parser.DefineFactory<PayloadTypeNode>();
            parser.DefineFactory<MessageFieldNode>();
            parser.DefineFactory<RequestTypesNode>();
            parser.DefineFactory<ResponseTypesNode>();
            parser.DefineFactory<MessageTypeGroupNode>();
            parser.DefineFactory<MessageTypeNode>();
            parser.DefineFactory<UsagePatternsNode>();
            parser.DefineFactory<UsagePatternNode>();
        }
    }
}
