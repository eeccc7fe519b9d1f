/*
 * Registers the device schema's property setters and node factories on a NodeTreeParser and
 * connects that registration to a JSON parser and an XML parser. DeviceParserSetupUtility holds
 * both registration lists as static methods that are generic over the parser's input type. Each
 * concrete parser overrides its DefineDefaultSetters and DefineDefaultFactories hooks to call them
 * with its own input type: string for JSON and XmlDocument for XML. Both formats therefore get the
 * same node and property set.
 */
using System.Xml;

namespace Valvalix.Models.NodeModel.Schemas.Device
{
    public class DeviceParserSetupUtility
    {
        /// <summary>
        /// Registers one setter per property interface; the last call registers one for nodes that
        /// carry a string value.
        /// </summary>
        public static void DefineDefaultSetters<TInput>(Text.NodeTreeParser<TInput> parser)
        {
            parser.DefineSetter<IAltProperty>();
            parser.DefineSetter<IBindingProperty>();
            parser.DefineSetter<IUnitProperty>();
            parser.DefineSetter<IDataProperties>();
            parser.DefineSetter<IRoleProperty>();
            parser.DefineSetter<ISymbolProperty>();
            parser.DefineSetter<IDHProperties>();
            parser.DefineSetter<IDistanceProperty>();
            parser.DefineSetter<ILengthsProperty>();
            parser.DefineSetter<ITypeProperty>();
            parser.DefineSetter<IOffsetProperty>();
            parser.DefineSetter<IEulerProperty>();
            parser.DefineSetter<IAddressProperty>();
            parser.DefineSetter<ITargetProperty>();
            parser.DefineSetter<IValueNode<string>>();
        }

        /// <summary>
        /// Registers one factory per device node class; a node class left out of this list gets no
        /// factory from these defaults in either parser.
        /// </summary>
        public static void DefineDefaultFactories<TInput>(Text.NodeTreeParser<TInput> parser)
        {
            parser.DefineFactory<DeviceNode>();
            parser.DefineFactory<VersionNode>();
            parser.DefineFactory<DefinesNode>();
            parser.DefineFactory<DefineNode>();
            parser.DefineFactory<VariablesNode>();
            parser.DefineFactory<VariableNode>();
            parser.DefineFactory<BindingsNode>();
            parser.DefineFactory<BindingNode>();
            parser.DefineFactory<FramesNode>();
            parser.DefineFactory<FrameNode>();
            parser.DefineFactory<MechanismsNode>();
            parser.DefineFactory<PantographNode>();
            parser.DefineFactory<ArmNode>();
            parser.DefineFactory<ActiveJointNode>();
            parser.DefineFactory<PassiveJointNode>();
            parser.DefineFactory<EndEffectorNode>();
            parser.DefineFactory<PartsNode>();
            parser.DefineFactory<PartNode>();
            parser.DefineFactory<NameNode>();
            parser.DefineFactory<InfoNode>();
            parser.DefineFactory<MeshNode>();
        }
    }

    public class DeviceJsonDocumentParser : Text.JsonNodeTreeParser
    {
        protected override void DefineDefaultSetters()
        {
            DeviceParserSetupUtility.DefineDefaultSetters<string>(this);
        }

        protected override void DefineDefaultFactories()
        {
            DeviceParserSetupUtility.DefineDefaultFactories<string>(this);
        }
    }

    public class DeviceXmlDocumentParser : Text.XmlNodeTreeParser
    {
        /// <summary>
        /// The XML parser passes XmlDocument as the input type, where the JSON parser passes
        /// string.
        /// </summary>
        protected override void DefineDefaultSetters()
        {
            DeviceParserSetupUtility.DefineDefaultSetters<XmlDocument>(this);
        }

        protected override void DefineDefaultFactories()
        {
            DeviceParserSetupUtility.DefineDefaultFactories<XmlDocument>(this);
        }
    }
}
