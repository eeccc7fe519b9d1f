/*
 * Exception whose message states the label, the minimum byte count expected and the actual count
 * received.
 */
using System;

namespace Valvalix.HardwareAPI.Protocol
{
    public class InsufficientMessageLengthException : Exception
    {
        public InsufficientMessageLengthException(int minimum, int actual, string messageClass) :
            base($"{messageClass} length mismatch. Expected at least {minimum} bytes of data, got {actual}.")
        { }
    }
}
