using System.Xml;

namespace Valvalix.Models.NodeModel.Schemas.Protocol
{
    /// <summary>
    /// Sets up a JSON parser through ProtocolParserSetupUtility, which declares no members.
    /// </summary>
    public class ProtocolJsonDocumentParser : Text.JsonNodeTreeParser
    {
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
    /// No members, so the calls made by the two protocol parsers have no declaration to resolve to.
    /// </summary>
    public class ProtocolParserSetupUtility
    {
    }
}
