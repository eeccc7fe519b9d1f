/*
 * Turns one XML element into a Node: the element name is the type key, each attribute becomes a
 * property pair, and the wrapped node parser does the rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Valvalix.Models.NodeModel.Text
{
    public class XmlNodeParser : Parser<XmlNode, Node>
    {
        readonly IParser<(string type, IEnumerable<(string key, string value)> properties), Node> m_NodeParser;
        readonly List<(string key, string value)> m_Properties;

        public XmlNodeParser(IParser<(string type, IEnumerable<(string key, string value)> properties), Node> nodeParser)
        {
            m_NodeParser = nodeParser;
            m_Properties = new List<(string key, string value)>();
        }

        public override bool TryParse(XmlNode input)
        {
            Clear();

            var key = input.Name;
            var properties = input.Attributes.Cast<XmlAttribute>().Select(a => (a.Name, a.Value));
            m_Properties.AddRange(properties);

            // An element whose only child is non-blank text also gets a "value" property after its
            // attributes: <Box size="1">3</Box> yields (size, 1) then (value, 3). The text is
            // passed untrimmed, and text beside any other child node is ignored.
            if (input.ChildNodes.Count == 1)
            {
                if(input.ChildNodes[0].NodeType == XmlNodeType.Text)
                {
                    if(!string.IsNullOrWhiteSpace(input.InnerText))
                    {
                        m_Properties.Add(("value", input.InnerText));

                    }
                }
            }

            // m_Properties is reused and cleared on the next call, so the node parser has to
            // consume it within this call.
            var result = m_NodeParser.TryParse((key, m_Properties));
            m_Output = m_NodeParser.output;

            AddFrom(m_NodeParser);

            return result;
        }

        public override void Clear()
        {
            base.Clear();
            m_Properties.Clear();
        }
    }
}
