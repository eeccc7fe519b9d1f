/*
 * Collects the parent-type and child-type constraint attributes declared on a node class, once,
 * when the lookup is built. The constructor rejects any type whose immediate base class is not
 * Node. It then fills two private lists from the class's own attributes and exposes them through
 * read-only wrappers. The generic subclass takes the type from its type argument and has a
 * parameterless constructor, which NodeConstraintLookupProvider calls through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.Models.NodeModel
{
    public class NodeConstraintLookup
    {
        private readonly Type m_NodeType;
        private readonly List<IParentTypeConstraint> m_ParentTypeConstraints;
        private readonly List<IChildTypeConstraint> m_ChildTypeConstraints;

        public IReadOnlyList<IParentTypeConstraint> parentTypeConstraints { get; }
        public IReadOnlyList<IChildTypeConstraint> childTypeConstraints { get; }

        public NodeConstraintLookup(Type nodeType)
        {
            // A class two levels below Node, e.g. B : A : Node, throws here even though it is a
            // Node. nodeType must also be non-null, since BaseType is read from it.
            if (nodeType.BaseType != typeof(Node))
            {
                throw new ArgumentException($"Type argument did not inherit directly from {nameof(Node)}.");
            }

            m_NodeType = nodeType;
            m_ParentTypeConstraints = new List<IParentTypeConstraint>();
            m_ChildTypeConstraints = new List<IChildTypeConstraint>();
            // The read-only views wrap the same lists, so the entries added by the attribute scan
            // below show through them.
            parentTypeConstraints = m_ParentTypeConstraints.AsReadOnly();
            childTypeConstraints = m_ChildTypeConstraints.AsReadOnly();

            FindConstraintsInNodeTypeAttributes();
        }

        private void FindConstraintsInNodeTypeAttributes()
        {
            // Attributes are not inherited here (false). Only the type constraints among them are
            // read; other attributes on a node class are passed over.
            foreach (ITypeConstraint attribute in m_NodeType.GetCustomAttributes(false).OfType<ITypeConstraint>())
            {
                // An attribute that implements both interfaces is filed only as a parent
                // constraint.
                if(attribute is IParentTypeConstraint parentConstraint)
                {
                    m_ParentTypeConstraints.Add(parentConstraint);
                }
                else if (attribute is IChildTypeConstraint childConstraint)
                {
                    m_ChildTypeConstraints.Add(childConstraint);
                }
            }
        }
    }

    public class NodeConstraintLookup<TNode> : NodeConstraintLookup where TNode : Node
    {
        public NodeConstraintLookup() : base(typeof(TNode)) { }
    }
}
