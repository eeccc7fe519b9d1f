/*
 * Keeps one NodeConstraintLookup per node type in a dictionary and builds each one on first
 * request. The Node overload and the generic overload of GetLookup both route to the Type overload
 * with creation turned on. AddLookup adds an entry right away instead.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
    public class NodeConstraintLookupProvider
    {
        private readonly Type[] m_HelperConstructorParamTypes;
        private readonly object[] m_HelperConstructorArgs;
        private readonly Dictionary<Type, NodeConstraintLookup> m_Helpers;

        public NodeConstraintLookupProvider()
        {
            m_HelperConstructorParamTypes = new Type[0];
            m_HelperConstructorArgs = new object[0];
            m_Helpers = new Dictionary<Type, NodeConstraintLookup>();
        }

        public void AddLookup<TNode>() where TNode : Node
        {
            // Dictionary.Add throws if TNode already has a lookup, whether it came from an earlier
            // AddLookup or from GetLookup.
            m_Helpers.Add(
                typeof(TNode),
                new NodeConstraintLookup<TNode>()
            );
        }

        public NodeConstraintLookup GetLookup(Type nodeType, bool createIfMissing = true)
        {
            // When createIfMissing is false and nothing is cached, helper stays null and null is
            // returned.
            if (!m_Helpers.TryGetValue(nodeType, out var helper) && createIfMissing)
            {
                // Closes NodeConstraintLookup<> over the runtime type and calls its parameterless
                // constructor. If the type is not derived directly from Node, the constructor's
                // exception comes out of Invoke wrapped in a TargetInvocationException, and
                // nothing is cached.
                helper = typeof(NodeConstraintLookup<>)
                    .MakeGenericType(nodeType)
                    .GetConstructor(m_HelperConstructorParamTypes)
                    .Invoke(m_HelperConstructorArgs) as NodeConstraintLookup;
                m_Helpers.Add(nodeType, helper);
            }

            return helper;
        }

        public NodeConstraintLookup GetLookup<TNode>() where TNode : Node
        {
            return GetLookup(typeof(TNode), true);
        }

        public NodeConstraintLookup GetLookup(Node node)
        {
            return GetLookup(node.GetType(), true);
        }
    }
}
