/*
 * Defines the node classes of a device description tree. Each is a direct subclass of Node, with
 * auto-properties for its data and its parent and child links. AllowedParentTypes and
 * AllowedChildTypes attributes encode where a node may sit. NodeTree.TryAddChildNode reads them
 * through NodeConstraintLookup and requires both the parent's child rule and the node's parent
 * rule to pass. DeviceNode is the root, and the section nodes (defines, variables, frames, parts,
 * bindings, mechanisms, version) each declare it as their parent. Keep every class deriving
 * straight from Node, since the lookup throws for deeper subclasses.
 */
using System;
using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
    /// <summary>
    /// An arm may sit only under a pantograph, whose child constraint also allows arms.
    /// </summary>
    [AllowedParentTypes(typeof(PantographNode))]
    public class ArmNode : Node, IChildNode, IParentNode, IRoleProperty, ILengthsProperty
    {
        /// <summary>
        /// Left null at construction; TryAddChildNode assigns it only after both the parent's child
        /// rule and this class's parent rule pass, so a failed add leaves it untouched.
        /// </summary>
        public Node parent { get; set; }
        /// <summary>
        /// Null until TryAddChildNode adds the first child, which creates the list; traversal skips
        /// a null list, so a leaf arm needs no empty list.
        /// </summary>
        public System.Collections.Generic.List<Node> children { get; set; }
        public int role { get; set; }
        public System.Collections.Generic.IReadOnlyList<IExpression<Length>> lengths { get; set; }
    }

    /// <summary>
    /// Paired with BindingNode's parent rule: bindings nodes sit only under the device and accept
    /// only bindings, and bindings accept only this parent.
    /// </summary>
    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(BindingNode))]
    public class BindingsNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
    }

    /// <summary>
    /// A binding may sit only under a bindings node, whose child rule allows only bindings.
    /// </summary>
    [AllowedParentTypes(typeof(BindingsNode))]
    public class BindingNode : Node, IChildNode, IUnitProperty, ITypeProperty, IDataProperties, IBindingProperty
    {
        public Node parent { get; set; }
        public Type type { get; set; }
        public string unit { get; set; }
        public int index { get; set; }
        public int length { get; set; }
        public ISymbolicExpression binding { get; set; }
    }

    /// <summary>
    /// The value stays a raw string beside its Type; nothing in this class converts it.
    /// </summary>
    [AllowedParentTypes(typeof(DefinesNode))]
    public class DefineNode : Node, IChildNode, IValueNode<string>, ITypeProperty, ISymbolProperty
    {
        public Node parent { get; set; }
        public string symbol { get; set; }
        public Type type { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Only DefineNode children pass here, and DefineNode in turn allows only this parent, so
    /// definitions cannot appear elsewhere.
    /// </summary>
    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(DefineNode))]
    public class DefinesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
    }

    /// <summary>
    /// Has no parent property, so it is the only kind of device node AddRootNode accepts.
    /// </summary>
    public class DeviceNode : Node, IParentNode
    {
        /// <summary>
        /// Has no child rule, so anything whose own parent rule permits it may be added, including
        /// NameNode, InfoNode and PartNode, which have no parent rule.
        /// </summary>
        public System.Collections.Generic.List<Node> children { get; set; }
    }

    /// <summary>
    /// Listed in PantographNode's child rule, so both checks agree on this one placement.
    /// </summary>
    [AllowedParentTypes(typeof(PantographNode))]
    public class EndEffectorNode : Node, IChildNode, IParentNode, IBindingProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public ISymbolicExpression binding { get; set; }
    }

    /// <summary>
    /// Frames nest: a frame may sit under the frames node or under another frame. FramesNode's
    /// child rule allows only FrameNode.
    /// </summary>
    [AllowedParentTypes(typeof(FramesNode), typeof(FrameNode))]
    public class FrameNode : Node, IChildNode, IParentNode, ISymbolProperty, IDHProperties
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public string symbol { get; set; }
        public IExpression<Length> d { get; set; }
        public IExpression<Length> r { get; set; }
        public IExpression<Angle> theta { get; set; }
        public IExpression<Angle> alpha { get; set; }
    }

    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(FrameNode))]
    public class FramesNode : Node, IChildNode, IParentNode, IParamsProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        /// <summary>
        /// The @ makes the C# keyword params usable as the property name.
        /// </summary>
        public string @params { get; set; }
    }

    /// <summary>
    /// No parent rule, so an info node may go under any parent whose child rule allows it.
    /// </summary>
    public class InfoNode : Node, IChildNode, IValueNode<string>
    {
        public Node parent { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// ArmNode has no child rule, so this parent rule alone decides placement; PassiveJointNode
    /// follows the same rule.
    /// </summary>
    [AllowedParentTypes(typeof(ArmNode))]
    public class ActiveJointNode : Node, IChildNode, IParentNode, IBindingProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public ISymbolicExpression binding { get; set; }
    }

    /// <summary>
    /// Accepts only pantographs, and PantographNode in turn accepts only this parent.
    /// </summary>
    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(PantographNode))]
    public class MechanismsNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
    }

    /// <summary>
    /// A mesh may sit only under a part; PartNode declares no child rule of its own.
    /// </summary>
    [AllowedParentTypes(typeof(PartNode))]
    public class MeshNode : Node, IChildNode, IAddressProperty
    {
        public Node parent { get; set; }
        public string address { get; set; }
    }

    /// <summary>
    /// No attributes: a name goes under any parent without a child rule, or under one whose child
    /// rule lists it, such as PantographNode or VersionNode.
    /// </summary>
    public class NameNode : Node, IChildNode, IValueNode<string>
    {
        public Node parent { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Like NameNode it carries no rules; among the shown child rules, only VersionNode's lists it.
    /// </summary>
    public class NumberNode : Node, IChildNode, IValueNode<string>
    {
        public Node parent { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Children are limited to arms, end effectors, names and infos; each must also pass its own
    /// parent rule.
    /// </summary>
    [AllowedParentTypes(typeof(MechanismsNode))]
    [AllowedChildTypes(typeof(ArmNode), typeof(EndEffectorNode), typeof(NameNode), typeof(InfoNode))]
    public class PantographNode : Node, IChildNode, IParentNode, ISymbolProperty, IDistanceProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public string symbol { get; set; }
        public IExpression<Length> distance { get; set; }
    }

    /// <summary>
    /// No attributes, so only the parent's child rule limits where a part goes.
    /// </summary>
    public class PartNode : Node, IChildNode, IParentNode, IOffsetProperty, IEulerProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public Length3 offset { get; set; }
        public Angle3 euler { get; set; }
    }

    /// <summary>
    /// Children are limited to parts, yet PartNode itself has no parent rule, so parts may also go
    /// under parents that declare no child rule.
    /// </summary>
    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(PartNode))]
    public class PartsNode : Node, IChildNode, IParentNode, ITargetProperty, IVersionProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public string target { get; set; }
        public string version { get; set; }
    }

    [AllowedParentTypes(typeof(ArmNode))]
    public class PassiveJointNode : Node, IChildNode, IParentNode, IBindingProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public ISymbolicExpression binding { get; set; }
    }

    /// <summary>
    /// Same shape as DefineNode: a raw string value, a Type and a symbol, held only under
    /// VariablesNode.
    /// </summary>
    [AllowedParentTypes(typeof(VariablesNode))]
    public class VariableNode : Node, IChildNode, IValueNode<string>, ITypeProperty, ISymbolProperty
    {
        public Node parent { get; set; }
        public string symbol { get; set; }
        public Type type { get; set; }
        public string value { get; set; }
    }

    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(VariableNode))]
    public class VariablesNode : Node, IChildNode, IParentNode
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
    }

    /// <summary>
    /// Carries both a string value and children, which may only be names and numbers.
    /// </summary>
    [AllowedParentTypes(typeof(DeviceNode))]
    [AllowedChildTypes(typeof(NameNode), typeof(NumberNode))]
    public class VersionNode : Node, IChildNode, IParentNode, IValueNode<string>, IAltProperty
    {
        public Node parent { get; set; }
        public System.Collections.Generic.List<Node> children { get; set; }
        public string value { get; set; }
        public string alt { get; set; }
    }
}
