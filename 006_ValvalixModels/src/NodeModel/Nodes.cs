using Valvalix.Models.Physical;
using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
    /// <summary>
    /// Empty base of every tree node; roles come from the interfaces a node implements.
    /// </summary>
    public class Node { }

    /// <summary>
    /// Marks a node property; autoInclude defaults to true.
    /// </summary>
    public class NodePropertyAttribute : Attribute
    {
        public bool autoInclude { get; }

        public NodePropertyAttribute(bool autoInclude = true)
        {
            this.autoInclude = autoInclude;
        }
    }

    public interface INode
    {

    }

    /// <summary>
    /// children may be null until the first child is added through NodeTree.
    /// </summary>
    public interface IParentNode : INode
    {
        List<Node> children { get; set; }
    }

    public interface IChildNode : INode
    {
        Node parent { get; set; }
    }

    public interface IAddressProperty
    {
        string address { get; set; }
    }

    public interface IAltProperty
    {
        string alt { get; set; }
    }

    public interface IBindingProperty
    {
        ISymbolicExpression binding { get; set; }
    }

    public interface IDataProperties
    {
        int index { get; set; }
        int length { get; set; }
    }

    public interface ITypeProperty
    {
        Type type { get; set; }
    }

    public interface IUnitProperty
    {
        string unit { get; set; }
    }

    public interface IDHProperties
    {
        IExpression<Length> d { get; set; }
        IExpression<Length> r { get; set; }
        IExpression<Angle> theta { get; set; }
        IExpression<Angle> alpha { get; set; }
    }

    public interface IDistanceProperty
    {
        IExpression<Length> distance { get; set; }
    }

    public interface IEulerProperty
    {
        Angle3 euler { get; set; }
    }

    public interface ILengthsProperty
    {
        IReadOnlyList<IExpression<Length>> lengths { get; set; }
    }

    public interface IOffsetProperty
    {
        Length3 offset { get; set; }
    }

    public interface IParamsProperty
    {
        string @params { get; set; }
    }

    public interface IRoleProperty
    {
        int role { get; set; }
    }

    public interface ISymbolProperty
    {
        string symbol { get; set; }
    }

    public interface ITargetProperty
    {
        string target { get; set; }
    }

    public interface IValueNode<T> : INode
    {
        T value { get; set; }
    }

    public interface IVersionProperty
    {
        string version { get; set; }
    }
}
