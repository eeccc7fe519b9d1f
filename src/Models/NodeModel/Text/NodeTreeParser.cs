/*
 * Base for parsers that build an INodeTree from some input. It owns the tree, the interface
 * property helpers and the node factories; subclasses register setters and factories by overriding
 * the two hooks or by calling DefineSetter and DefineFactory.
 */
namespace Valvalix.Models.NodeModel.Text
{
    public abstract class NodeTreeParser<TInput> : Parser<TInput, INodeTree>, INodeTreeParser<TInput>
    {
        protected NodeTree m_Tree;
        readonly bool m_ReuseTree;
        protected readonly IValueParseContext m_ValueParseContext;

        public IValueParseContext valueParseContext => m_ValueParseContext;

        protected readonly InterfacePropertyHelperProvider m_InterfacePropertyHelperProvider;
        protected readonly NodeFactoryProvider m_NodeFactoryProvider;
        protected readonly DefaultNodeFactoryFactory m_DefaultNodeFactoryFactory;

        protected virtual void DefineDefaultSetters() { }
        protected virtual void DefineDefaultFactories() { }

        /// <summary>
        /// The hooks are virtual calls made from the base constructor, so an override runs before
        /// the subclass constructor body and cannot rely on fields that body sets. Setters are
        /// defined first because the factory builder is handed the same helper provider that
        /// factories read property helpers from.
        /// </summary>
        protected NodeTreeParser(IValueParseContext parseContext, bool resuseTree = true)
        {
            m_ValueParseContext = parseContext;

            m_Tree = new NodeTree();
            m_ReuseTree = resuseTree;

            m_InterfacePropertyHelperProvider = new InterfacePropertyHelperProvider();

            DefineDefaultSetters();

            m_NodeFactoryProvider = new NodeFactoryProvider();

            m_DefaultNodeFactoryFactory = new DefaultNodeFactoryFactory(m_ValueParseContext.parserProvider, m_InterfacePropertyHelperProvider, m_NodeFactoryProvider);

            DefineDefaultFactories();
        }

        public void DefineSetter<TProperties>() => m_InterfacePropertyHelperProvider.AddHelper<TProperties>();

        public void DefineFactory<TNode>() where TNode : Node => m_DefaultNodeFactoryFactory.BuildDefaultFactory<TNode>();

        /// <summary>
        /// With m_ReuseTree the same tree is cleared in place, so a tree returned by an earlier
        /// parse is emptied by the next one; otherwise each parse gets a new tree and earlier
        /// results stay intact. Output always points at the current tree.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (m_ReuseTree)
            {
                m_Tree.Clear();
            }
            else
            {
                m_Tree = new NodeTree();
            }

            m_Tree.valueParseContext = m_ValueParseContext;

            m_Output = m_Tree;
        }
    }
}
