/*
 * Throws InsufficientMessageLengthException when the actual byte count is below the minimum; an
 * equal count passes.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public static class Assert
    {
        public static void MessageLengthIsSufficient(int minimum, int actual, string messageClass = "Message")
        {
            if (actual < minimum)
            {
                throw new InsufficientMessageLengthException(minimum, actual, messageClass);
            }
        }
    }
}
