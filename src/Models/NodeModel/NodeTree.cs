/*
 * Holds nodes as a forest: root nodes kept in the order they were added, and child nodes linked
 * into their parent's children list. Every node is also indexed by its exact runtime type and by
 * each interface it implements. AddRootNode and TryAddChildNode are the entry points and both end
 * in AddNode, which fills the indexes and the node set. The child path first checks the parent's
 * child constraints and the child's parent constraints through the lookup provider. TraverseNodes
 * walks the forest depth-first from each root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valvalix.Models.NodeModel
{
    public class NodeTree : INodeTree
    {
        /// <summary>
        /// Each failing call in this class returns one of these values paired with false; success
        /// returns None paired with true.
        /// </summary>
        public enum AddNodeError : byte
        {
            None = 0,
            IsNotParentNode = 1,
            IsNotChildNode = 2,
            ChildNotAllowed = 4,
            ParentNotAllowed = 8,
            IsChildNode = 16,
            FirstNodeParentIsNotNull = 32,
        }

        private readonly Type[] m_GenericListConstructorParamTypes;
        private readonly object[] m_GenericListConstructorArgs;
        private readonly MethodInfo m_GenericListAddMethodInfo;
        private readonly object[] m_GenericListAddMethodArgs;
        
        private NodeConstraintLookupProvider m_NodeTypeAttributeHelperProvider;
        /// <summary>
        /// Maps an exact runtime type to a List of that type, holding its nodes in the order they
        /// were added.
        /// </summary>
        protected readonly Dictionary<Type, IList> m_NodesByType;
        /// <summary>
        /// Maps an interface type to a List of that interface together with the Add method of that
        /// closed list type.
        /// </summary>
        protected readonly Dictionary<Type, (MethodInfo addMethod, IList list)> m_NodesByInterfaceType;
        /// <summary>
        /// count reads this set, so it counts distinct nodes; the type and interface lists get one
        /// entry per add.
        /// </summary>
        protected readonly HashSet<Node> m_Nodes;
        protected readonly List<Node> m_RootNodes;

        public int count { get { return m_Nodes.Count; } }
        public IValueParseContext valueParseContext { get; set; }

        public NodeTree(
            NodeConstraintLookupProvider nodeTypeAttributeHelperProvider)
        {
            // These arguments build the interface-index lists through a List<> constructor that
            // takes an int capacity of 1. The one-slot argument array is overwritten on every node
            // passed to AddNodeToInterfaceLookups.
            m_GenericListConstructorParamTypes = new Type[] { typeof(int) };
            m_GenericListConstructorArgs = new object[] { 1 };
            m_GenericListAddMethodInfo = typeof(List<>).GetMethod(nameof(List<Node>.Add));
            m_GenericListAddMethodArgs = new object[1];
            m_NodeTypeAttributeHelperProvider = nodeTypeAttributeHelperProvider;
            m_NodesByType = new Dictionary<Type, IList>();
            m_NodesByInterfaceType = new Dictionary<Type, (MethodInfo addMethod, IList list)>();
            m_Nodes = new HashSet<Node>();
            m_RootNodes = new List<Node>();
        }

        public NodeTree() : this(new NodeConstraintLookupProvider())
        {
        }

        /// <summary>
        /// Only the tree's indexes are emptied; the parent and children links stored on the nodes
        /// themselves stay as they were.
        /// </summary>
        public void Clear()
        {
            m_NodesByType.Clear();
            m_NodesByInterfaceType.Clear();
            m_Nodes.Clear();
            m_RootNodes.Clear();
        }

        private void AddNode<T>(T node) where T : Node
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            // The list is a List<> of the runtime type, so GetAllNodes<T> can cast it straight
            // to IList<T>.
            Type nodeType = node.GetType();
            if (!m_NodesByType.TryGetValue(nodeType, out var nodes))
            {
                // The new list starts with capacity 1 and grows as more nodes of this type arrive.
                nodes = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(nodeType), 1);
                m_NodesByType.Add(nodeType, nodes);
            }

            nodes.Add(node);
            // GetInterfaces also returns interfaces inherited from base classes and other
            // interfaces, so the node goes into every such interface list.
            AddNodeToInterfaceLookups(node, nodeType.GetInterfaces());
            m_Nodes.Add(node);
        }

        public (bool, AddNodeError) AddRootNode<T>(T node) where T : Node
        {
            // A node that implements IChildNode is refused as a root and must be attached through
            // TryAddChildNode; roots get no constraint checks.
            if (node is IChildNode)
            {
                return (false, AddNodeError.IsChildNode);
            }

            AddNode(node);
            m_RootNodes.Add(node);

            return (true, AddNodeError.None);
        }

        private (bool success, AddNodeError error) ValidateConstraints(Node node, Node parent)
        {
            // The parent's child constraints are checked before the child's parent constraints,
            // and the first failure stops the check. A node that breaks both therefore reports
            // ChildNotAllowed. Each GetLookup call builds and caches the lookup on first use.
            foreach (var childTypeConstraint in m_NodeTypeAttributeHelperProvider.GetLookup(parent).childTypeConstraints)
            {
                if (!childTypeConstraint.Allows(node))
                {
                    return (false, AddNodeError.ChildNotAllowed);
                }
            }

            foreach (var parentTypeConstraint in m_NodeTypeAttributeHelperProvider.GetLookup(node).parentTypeConstraints)
            {
                if (!parentTypeConstraint.Allows(parent))
                {
                    return (false, AddNodeError.ParentNotAllowed);
                }
            }

            return (true, AddNodeError.None);
        }

        public (bool, AddNodeError) TryAddChildNode<TNode>(TNode node, Node parent) where TNode : Node
        {
            // The checks run in this order: parent is IParentNode, node is IChildNode, then the
            // constraints. On any failure nothing is changed.
            if (parent is IParentNode parentNode)
            {
                if (node is IChildNode newChild)
                {
                    var (validationSucceeded, error) = ValidateConstraints(node, parent);

                    if (validationSucceeded)
                    {
                        // The children list is created with capacity 1 when the first child
                        // arrives.
                        if (parentNode.children == null) { parentNode.children = new List<Node>(1); }
                        parentNode.children.Add(node);
                        // The node is placed in the parent's list and given its parent
                        // back-reference before AddNode indexes it.
                        newChild.parent = parent;
                        AddNode(node);
                        return (true, AddNodeError.None);
                    }
                    else
                    {
                        return (false, error);
                    }
                }
                else
                {
                    return (false, AddNodeError.IsNotChildNode);
                }
            }
            else
            {
                return (false, AddNodeError.IsNotParentNode);
            }
        }

        private void AddNodeToInterfaceLookups(Node node, Type[] interfaceTypes)
        {
            // The argument slot is set once per node and shared by every interface Add invocation
            // in the loop below.
            m_GenericListAddMethodArgs[0] = node;
            foreach (var interfaceType in interfaceTypes)
            {
                if (!m_NodesByInterfaceType.TryGetValue(interfaceType, out var genericTypes))
                {
                    // This interface has not been seen before, so a List of it is built with
                    // capacity 1 and cached.
                    var list = typeof(List<>)
                        .MakeGenericType(interfaceType)
                        .GetConstructor(m_GenericListConstructorParamTypes)
                        .Invoke(m_GenericListConstructorArgs) as IList;

                    // The Add of the closed list type, found by the name of List<>.Add.
                    genericTypes = (list.GetType().GetMethod(m_GenericListAddMethodInfo.Name), list);

                    m_NodesByInterfaceType.Add(interfaceType, genericTypes);
                }

                // Calls the closed list's Add through reflection, appending the node to this
                // interface's list.
                genericTypes.addMethod.Invoke(genericTypes.list, m_GenericListAddMethodArgs);
            }
        }

        public T GetNode<T>() where T : Node
        {
            // Returns the first node of exactly type T in the order added, or null when there is
            // none.
            return GetAllNodes<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetAllNodes<T>() where T : Node
        {
            if (typeof(T).IsInterface)
            {
                if(!m_NodesByInterfaceType.TryGetValue(typeof(T), out var genericTypes))
                {
                    return Enumerable.Empty<T>();
                }

                return genericTypes.list as IList<T>;   
            }
            else
            {
                if(!m_NodesByType.TryGetValue(typeof(T), out var list))
                {
                    return Enumerable.Empty<T>();
                }

                // The stored object is a List<T> for this exact T, so the live list is returned,
                // not a copy, and later additions show through it.
                return list as IList<T>;
            }
        }

        public IEnumerable<Node> GetAllNodes()
        {
            // Returns the live set, whose order is not the order of addition.
            return m_Nodes;
        }

        public IEnumerable<Node> GetRootNodes()
        {
            return m_RootNodes;
        }

        /// <summary>
        /// Pre-order: each node is passed to the callback before its children, and roots are
        /// visited in the order they were added.
        /// </summary>
        public void TraverseNodes(Action<Node> callback)
        {
            foreach (var rootNode in m_RootNodes)
            {
                TraverseNodes(rootNode, callback);
            }
        }

        private void TraverseNodes(Node node, Action<Node> callback)
        {
            callback(node);
            
            // The recursion ends at nodes that are not parents and at parents whose children list
            // was never created.
            if(node is IParentNode parentNode && parentNode.children != null)
            {
                foreach(var child in parentNode.children)
                {
                    TraverseNodes(child, callback);
                }
            }
        }
    }
}
