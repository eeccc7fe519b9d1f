/*
 * Checks that each ControllerParameters member the controller message generator reads has a value,
 * and throws InvalidOperationException naming an unset one. The checks run in order: motorCount,
 * encoderCount, encoderElements, errorByte, temperatureSensorLayout. When several are unset, only
 * the first is reported.
 */
using System;

namespace Valvalix.HardwareAPI.Protocol
{
    public static class ControllerParametersUtility
    {
        public static void AssertValid(in ControllerParameters parameters)
        {
            // Always throws, so the checks after a failing one never run.
            void Throw(string name)
            {
                throw new InvalidOperationException($"The public field parameters.{name} must have a non-null value assigned to it before calling Generate.");
            }

            if (!parameters.motorCount.HasValue)
            {
                Throw(nameof(parameters.motorCount));
            }
            if (!parameters.encoderCount.HasValue)
            {
                Throw(nameof(parameters.encoderCount));
            }
            if (parameters.encoderElements == null)
            {
                Throw(nameof(parameters.encoderElements));
            }
            if (!parameters.errorByte.HasValue)
            {
                Throw(nameof(parameters.errorByte));
            }
            if (!parameters.temperatureSensorLayout.HasValue)
            {
                Throw(nameof(parameters.temperatureSensorLayout));
            }
        }
    }
}
