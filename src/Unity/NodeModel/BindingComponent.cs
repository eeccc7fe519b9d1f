/*
 * Binds a node's variable expression to values read from a device data provider. When the
 * resolution context is set, ResolveAll checks that the binding resolves to a variable, parses the
 * node's unit string, and stores a setter closure. Push later invokes that closure with fresh
 * device data, which overwrites the variable's value. Only Angle and Length3 node types get a
 * setter. Any other type, a missing parser or an unparsable unit leaves the setter null, so Push
 * then does nothing.
 */
using System;
using Valvalix.Models.NodeModel;
using Valvalix.Models.Physical;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// A mono behavior that binds expressions/symbols to device data.
    /// </summary>
    [DefaultExecutionOrder(-200)]
    public class BindingComponent : ResolvedNodeComponent<BindingNode>
    {
        /// <summary>
        /// Built in ResolveAll and captures the resolved variable and the parsed unit. It stays
        /// null when resolution fails or the node type is unsupported.
        /// </summary>
        private Action<IDataProvider> m_Setter;

        protected override void ResolveAll()
        {
            var parserProvider = expressionResolutionContext.valueParseContext.parserProvider;
            if (node.binding.resolutionClass == ExpressionResolutionClass.Variable)
            {
                if (node.type == typeof(Angle))
                {
                    if (parserProvider.TryGetParser<AngleUnit>(out var angleUnitParser))
                    {
                        if (angleUnitParser.TryParse(node.unit))
                        {
                            Resolve(out ResolvedExpression<Angle> variable, node.binding);
                            var unit = angleUnitParser.output;
                            // Reads a single float at node.index and wraps it in an Angle using
                            // the unit parsed above. Pushes are ignored while the component is
                            // inactive or disabled.
                            m_Setter = (dataProvider) =>
                            {
                                if (isActiveAndEnabled)
                                {
                                    var deviceIndex = node.index;
                                    if (dataProvider.TryGetValue<Angle, float>(deviceIndex, out float cw30Angle))
                                    {
                                        var angle = new Angle(cw30Angle, unit);
                                        variable.value =  angle;
                                    }
                                    else
                                    {
                                        Debug.LogError("Device angle index out of range.");
                                    }
                                }
                            };
                        }
                        else
                        {
                            Debug.LogError($"Failed to parse {nameof(AngleUnit)}: \"{node.unit}\"");
                        }
                    }
                    else
                    {
                        Debug.LogError($"Could not locate parser for type {nameof(AngleUnit)}.");
                    }
                }
                else if (node.type == typeof(Length3))
                {
                    if (parserProvider.TryGetParser<LengthUnit>(out var lengthUnitParser))
                    {
                        if (lengthUnitParser.TryParse(node.unit))
                        {
                            Resolve(out ResolvedExpression<Length3> variable, node.binding);
                            var unit = lengthUnitParser.output;
                            m_Setter = (deviceData) =>
                            {
                                if (isActiveAndEnabled)
                                {
                                    var start = node.index;
                                    var end = start + node.length;
                                    var length = Length3.Zero();
                                    // Copies node.length consecutive device values, starting at
                                    // node.index, into successive axes of the Length3 beginning at
                                    // axis 0. For example, index 4 with length 3 reads device
                                    // values 4, 5 and 6 into axes 0, 1 and 2. A value the provider
                                    // cannot supply leaves that axis at zero, and no error is
                                    // logged.
                                    for (int deviceIndex = start, axisIndex = 0; deviceIndex < end; deviceIndex++, axisIndex++)
                                    {
                                        if (deviceData.TryGetValue<Length, float>(deviceIndex, out float lengthValue))
                                        {
                                            length[axisIndex] = new Length(lengthValue, unit);
                                        }
                                    }
                                    // The variable is assigned once per push, only after all axes
                                    // have been filled.
                                    variable.value = length;
                                }
                            };
                        }
                        else
                        {
                            Debug.LogError($"Failed to parse {nameof(LengthUnit)}: \"{node.unit}\"");
                        }
                    }
                    else
                    {
                        Debug.LogError($"Could not located parser for type {nameof(AngleUnit)}.");
                    }
                }
            }
            else
            {
                Debug.LogError($"This {nameof(BindingNode)}'s {nameof(BindingNode.binding)} expression must resolve to a {ExpressionResolutionClass.Variable}.", this);
            }
        }

        /// <summary>
        /// Push device data values to resolve the binding's
        /// value.
        /// </summary>
        /// <param name="dataProvider">The data from the device.</param>
        public void Push(IDataProvider dataProvider)
        {
            // Does nothing until ResolveAll has produced a setter.
            m_Setter?.Invoke(dataProvider);
        }
    }
}
