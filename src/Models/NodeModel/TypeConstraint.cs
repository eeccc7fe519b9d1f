/*
 * Class attributes that restrict which node types may be children or parents of the annotated node
 * class. The Allowed forms build an inclusive type list and the Forbidden forms build an exclusive
 * one. Each attribute answers Allows by delegating to its stored NodeTypes. The child and parent
 * bases differ only in the constraint interface they expose.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class ChildTypeConstraintAttribute : NodeTypesAttribute, IChildTypeConstraint
    {
        public ChildTypeConstraintAttribute(NodeTypes types)
            : base(types) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public abstract class ParentTypeConstraintAttribute : NodeTypesAttribute, IParentTypeConstraint
    {
        public ParentTypeConstraintAttribute(NodeTypes types)
            : base(types) { }
    }

    /// <summary>
    /// Matching is by exact type, so [AllowedChildTypes(typeof(A))] rejects subclasses of A.
    /// </summary>
    public class AllowedChildTypesAttribute : ChildTypeConstraintAttribute
    {
        public AllowedChildTypesAttribute(params Type[] types) : base(NodeTypes.Only(types)) { }
    }

    public class ForbiddenChildTypesAttribute : ChildTypeConstraintAttribute
    {
        public ForbiddenChildTypesAttribute(params Type[] types) : base(NodeTypes.Not(types)) { }
    }

    public class AllowedParentTypesAttribute : ParentTypeConstraintAttribute
    {
        public AllowedParentTypesAttribute(params Type[] types) : base(NodeTypes.Only(types)) { }
    }

    public class ForbiddenParentTypesAttribute : ParentTypeConstraintAttribute
    {
        public ForbiddenParentTypesAttribute(params Type[] types) : base(NodeTypes.Not(types)) { }
    }

    public abstract class NodeTypesAttribute : Attribute, ITypeConstraint
    {
        protected readonly NodeTypes m_Types;

        public NodeTypesAttribute(NodeTypes types)
        {
            m_Types = types;
        }

        public bool Allows(Type type)
        {
            return m_Types.Allows(type);
        }
    }
}
