/*
 * Type lists that decide whether a node type is allowed: the inclusive form allows only the listed
 * types, and the exclusive form allows every type except them. Only and Not are the factories,
 * with generic overloads that build the array from one to three type arguments.
 */
using System;
using System.Linq;

namespace Valvalix.Models.NodeModel
{
    public abstract class NodeTypes
    {
        protected Type[] m_Types;

        public NodeTypes(params Type[] types)
        {
            m_Types = types;
        }

        public abstract bool Allows(Type type);

        public static NodeTypes Only(params Type[] types)
        {
            return new NodeTypesInclusive(types);
        }

        public static NodeTypes Only<T0, T1, T2>()
        {
            return Only(new Type[] { typeof(T0), typeof(T1), typeof(T2) });
        }

        public static NodeTypes Only<T0, T1>()
        {
            return Only(new Type[] { typeof(T0), typeof(T1) });
        }

        public static NodeTypes Only<T>()
        {
            return Only(new Type[] { typeof(T) });
        }

        public static NodeTypes Not(params Type[] types)
        {
            return new NodeTypesExclusive(types);
        }

        public static NodeTypes Not<T0, T1, T2>()
        {
            return Not(new Type[] { typeof(T0), typeof(T1), typeof(T2) });
        }

        public static NodeTypes Not<T0, T1>()
        {
            return Not(new Type[] { typeof(T0), typeof(T1) });
        }

        public static NodeTypes Not<T>()
        {
            return Not(new Type[] { typeof(T) });
        }
    }

    public class NodeTypesInclusive : NodeTypes
    {
        public NodeTypesInclusive(params Type[] types) : base(types) { }

        /// <summary>
        /// Contains compares types exactly, so a derived type is not covered by its base. An empty
        /// list allows nothing.
        /// </summary>
        public override bool Allows(Type type)
        {
            return m_Types.Contains(type);
        }
    }

    public class NodeTypesExclusive : NodeTypes
    {
        public NodeTypesExclusive(params Type[] types) : base(types) { }

        /// <summary>
        /// An empty list allows every type.
        /// </summary>
        public override bool Allows(Type type)
        {
            return !m_Types.Contains(type);
        }
    }
}
