/*
 * Produces the controller's host-side and device-side message types and sizes their field lists
 * from ControllerParameters: motor count, encoder count and elements, the error-byte flag and the
 * temperature sensor layout. Host-side orientation, power, temperature and current types carry no
 * field list, while their device-side counterparts carry the data. Both generator methods are
 * iterators, so parameters are read, and any exception is thrown, only when enumeration reaches
 * that message. The temperature message name follows the layout, but both variants share the
 * statusTemperature header.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ControllerMessageTypeGenerator : MessageTypeGenerator<IControllerHeaderTypeProvider, ControllerParameters>
    {
        public ControllerMessageTypeGenerator(in IControllerHeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider, new[]
            {"CONTROLLER"})
        { }

        public ControllerMessageTypeGenerator(in IControllerHeaderTypeProvider headerTypeProvider, in ControllerParameters parameters) :
            base(in headerTypeProvider, in parameters, new[] {"CONTROLLER"})
        { }
        
        /// <summary>
        /// Delegates to ControllerParametersUtility, which throws if any of the five parameters
        /// read below is unset.
        /// </summary>
        protected override void AssertParametersValid(in ControllerParameters parameters)
        {
            ControllerParametersUtility.AssertValid(in parameters);
        }

        /// <summary>
        /// Builds count fields of one type, named with 1-based indices: count 3 with i =&gt;
        /// $"MOTOR{i}_TORQUE" gives MOTOR1_TORQUE, MOTOR2_TORQUE and MOTOR3_TORQUE. A count of 0
        /// returns an empty array; a negative count makes the array allocation throw
        /// OverflowException.
        /// </summary>
        private MessageField[] GenerateMessageFields(Func<int, string> nameGenerator, MessageDataType messageDataType, int count)
        {
            var args = new MessageField[count];

            for (var i = 0; i < count; i++)
            {
                var name = nameGenerator(i + 1);
                args[i] = new MessageField(name, messageDataType);
            }

            return args;
        }

        /// <summary>
        /// Groups the fields by element, then by index, so element j fills slots j*count through
        /// j*count+count-1. For example, count 2 and elements A, B give ENCODER1_A, ENCODER2_A,
        /// ENCODER1_B, ENCODER2_B. With no elements or a zero count the result is empty.
        /// </summary>
        private MessageField[] GenerateMessageFieldsWithElements(Func<int, string, string> nameGenerator, MessageDataType messageDataType, int count, params string[] elements)
        {
            var args = new MessageField[count * elements.Length];
            
            for (int j = 0; j < elements.Length; j++)
            {
                var element = elements[j];
                var offset = j * count;

                for (var i = 0; i < count; i++)
                {
                    var name = nameGenerator(i + 1, element);
                    args[offset + i] = new MessageField(name, messageDataType);
                }
            }

            return args;
        }

        /// <summary>
        /// When errorByte is true, prepends a UINT_8 ERROR_BYTE field; the six end-effector state
        /// tuples become seven, with ERROR_BYTE at index 0. When it is false, returns the caller's
        /// own array, not a copy. Reading .Value throws InvalidOperationException if errorByte is
        /// unset.
        /// </summary>
        private (string name, MessageDataType type)[] FieldsWithErrorByte(params (string name, MessageDataType type)[] fields)
        {
            if (!m_Parameters.errorByte.Value)
            {
                return fields;
            }

            (string name, MessageDataType type)[] result = new (string name, MessageDataType type)[fields.Length + 1];
            result[0] = (name: "ERROR_BYTE", type: MessageDataType.UINT_8);
            fields.CopyTo(result, 1);

            return result;
        }

        /// <summary>
        /// Same rule as the tuple overload, applied to MessageField arrays; JOINT_STATES uses this
        /// one.
        /// </summary>
        private MessageField[] FieldsWithErrorByte(params MessageField[] fields)
        {
            if (!m_Parameters.errorByte.Value)
            {
                return fields;
            }

            var result = new MessageField[fields.Length + 1];
            result[0] = new MessageField("ERROR_BYTE", MessageDataType.UINT_8);
            fields.CopyTo(result, 1);

            return result;
        }

        protected override IEnumerable<MessageType> GenerateHostMessageTypes()
        {
            yield return new MessageType("DEVICE_ORIENTATION", m_HeaderTypeProvider.deviceOrientation, m_Tags);
            yield return new MessageType("DEVICE_POWER", m_HeaderTypeProvider.statusPower, m_Tags);

            // temperatureSensorLayout is nullable, so an unset value falls to default and throws
            // like any unknown layout, after DEVICE_ORIENTATION and DEVICE_POWER have already been
            // yielded.
            switch (m_Parameters.temperatureSensorLayout)
            {
                case TemperatureSensorLayout.PER_MOTOR:
                    yield return new MessageType("MOTOR_TEMPERATURES", m_HeaderTypeProvider.statusTemperature, m_Tags);
                    break;
                case TemperatureSensorLayout.PER_DEVICE:
                    yield return new MessageType("DEVICE_TEMPERATURE", m_HeaderTypeProvider.statusTemperature, m_Tags);
                    break;
                default:
                    throw new NotSupportedException($"{m_Parameters.temperatureSensorLayout} is not a supported temperature sensor layout.");
            }

            yield return new MessageType("MOTOR_CURRENTS", m_HeaderTypeProvider.statusCurrent, m_Tags);

            // Torque and angle fields both scale with motorCount; motorCount 2 yields MOTOR1_ANGLE
            // and MOTOR2_ANGLE.
            yield return new MessageType("JOINT_TORQUES", m_HeaderTypeProvider.sim1Torque, m_Tags,
                GenerateMessageFields(i => $"MOTOR{i}_TORQUE", MessageDataType.FLOAT_32, m_Parameters.motorCount.Value));
            yield return new MessageType("JOINT_ANGLES", m_HeaderTypeProvider.sim1Angle, m_Tags,
                GenerateMessageFields(i => $"MOTOR{i}_ANGLE", MessageDataType.FLOAT_32, m_Parameters.motorCount.Value));

            yield return new MessageType("END_EFFECTOR_FORCE", m_HeaderTypeProvider.sim2Force, m_Tags, new[]
            {
                (name: "FORCE_X", type: MessageDataType.FLOAT_32),
                (name: "FORCE_Y", type: MessageDataType.FLOAT_32),
                (name: "FORCE_Z", type: MessageDataType.FLOAT_32)
            });
            yield return new MessageType("END_EFFECTOR_POSITION", m_HeaderTypeProvider.sim2Position, m_Tags, new[]
            {
                (name: "POSITION_X", type: MessageDataType.FLOAT_32),
                (name: "POSITION_Y", type: MessageDataType.FLOAT_32),
                (name: "POSITION_Z", type: MessageDataType.FLOAT_32)
            });
        }

        protected override IEnumerable<MessageType> GenerateDeviceMessageTypes()
        {
            yield return new MessageType("DEVICE_ORIENTATION", m_HeaderTypeProvider.deviceOrientation, m_Tags, new[]
            {
                (name: "ORIENTATION_X", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Y", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Z", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_W", type: MessageDataType.FLOAT_32)
            });

            yield return new MessageType("DEVICE_POWER", m_HeaderTypeProvider.statusPower, m_Tags, new[]
            {
                (name: "POWER_STATUS", type: MessageDataType.UINT_8)
            });

            // The switch is on the same parameter as the host side, so host and device get the
            // same temperature message name: per motor gives motorCount float fields, per device
            // gives one TEMPERATURE field.
            switch (m_Parameters.temperatureSensorLayout)
            {
                case TemperatureSensorLayout.PER_MOTOR:
                    yield return new MessageType("MOTOR_TEMPERATURES", m_HeaderTypeProvider.statusTemperature, m_Tags,
                        GenerateMessageFields(i => $"MOTOR{i}_TEMPERATURE", MessageDataType.FLOAT_32, m_Parameters.motorCount.Value));
                    break;
                case TemperatureSensorLayout.PER_DEVICE:
                    yield return new MessageType("DEVICE_TEMPERATURE", m_HeaderTypeProvider.statusTemperature, m_Tags, new[]
                    {
                        (name: "TEMPERATURE", type: MessageDataType.FLOAT_32)
                    });
                    break;
                default:
                    throw new NotSupportedException($"{m_Parameters.temperatureSensorLayout} is not a supported temperature sensor layout.");
            }

            yield return new MessageType("MOTOR_CURRENTS", m_HeaderTypeProvider.statusCurrent, m_Tags,
                GenerateMessageFields(i => $"MOTOR{i}_CURRENT", MessageDataType.FLOAT_32, m_Parameters.motorCount.Value));

            // The field count is encoderCount times the element count, plus one with the error
            // byte: 2 encoders, 3 elements and errorByte set give 7 fields.
            yield return new MessageType("JOINT_STATES", m_HeaderTypeProvider.sim1State, m_Tags,
                FieldsWithErrorByte(GenerateMessageFieldsWithElements((i, element) => $"ENCODER{i}_{element}", MessageDataType.FLOAT_32, m_Parameters.encoderCount.Value, m_Parameters.encoderElements)));
            yield return new MessageType("END_EFFECTOR_STATE", m_HeaderTypeProvider.sim2State, m_Tags,
                FieldsWithErrorByte(new[]
                {
                    (name: "POSITION_X", type: MessageDataType.FLOAT_32),
                    (name: "POSITION_Y", type: MessageDataType.FLOAT_32),
                    (name: "POSITION_Z", type: MessageDataType.FLOAT_32),
                    (name: "VELOCITY_X", type: MessageDataType.FLOAT_32),
                    (name: "VELOCITY_Y", type: MessageDataType.FLOAT_32),
                    (name: "VELOCITY_Z", type: MessageDataType.FLOAT_32)
                }));
        }
    }
}
