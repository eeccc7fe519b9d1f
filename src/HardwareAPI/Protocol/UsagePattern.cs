using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol {
    /// <summary>
    /// Pairs an optional host message type with its device message types and tags. Instances come
    /// only from the factory methods, which fix the allowed response counts.
    /// </summary>
    public class UsagePattern {
        public readonly MessageType hostMessageType;
        public readonly IReadOnlyList<MessageType> deviceMessageTypes;
        public IReadOnlyList<string> tags { get; }

        /// <summary>
        /// Creates a send-only usage pattern.
        /// </summary>
        /// <remarks>This is intended for when a host wants to send a message with no response.</remarks>
        /// <param name="requestType">The request type.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        /// <returns>A send-only usage pattern.</returns>
        public static UsagePattern SendOnly(MessageType requestType, IEnumerable<string> tags) {
            // Has an empty response list. AddUsagePattern requires no response types when a host
            // message type is present.
            return new UsagePattern(requestType, tags, Enumerable.Empty<MessageType>());
        }

        /// <summary>
        /// Creates a send/receive usage pattern.
        /// </summary>
        /// <remarks>This is intended for when a host wants to send a (host) message and receive a (device) response, where the method of determination of response message type is determinate.</remarks>
        /// <param name="requestType">The request (host) message type.</param>
        /// <param name="responseType">The response (device) message type.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        /// <returns>A determinate send/receive usage pattern.</returns>
        public static UsagePattern SendReceive(MessageType requestType, MessageType responseType, IEnumerable<string> tags) {
            return new UsagePattern(requestType, tags, new[] { responseType });
        }

        /// <summary>
        /// Creates an indeterminate send/receive usage pattern.
        /// </summary>
        /// <remarks>This is intended for when a host wants to send a (host) message and receive a (device) response, where the method of determination of response message type is indeterminate.</remarks>
        /// <param name="requestType">The request (host) message type.</param>
        /// <param name="responseTypes">An enumeration of response (device) message types.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        /// <returns>An indeterminate send/receive usage pattern.</returns>
        public static UsagePattern IndeterminateSendReceive(MessageType requestType, IEnumerable<MessageType> responseTypes, IEnumerable<string> tags) {
            // Fewer than two is rejected, so a single response goes through SendReceive. Count
            // enumerates the sequence, and the constructor enumerates it again.
            if(responseTypes.Count() < 2) {
                throw new ArgumentOutOfRangeException(nameof(responseTypes), "At least two response types must be provided.");
            }
            return new UsagePattern(requestType, tags, responseTypes);
        }

        /// <summary>
        /// Creates an arbitrary receive usage pattern.
        /// </summary>
        /// <remarks>This is intended for when a device will send a response to a host outside of a request/response pattern, or when a host wants to receive data from a device without making a request.</remarks>
        /// <param name="responseType">The response (device) message type.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        /// <returns>An arbitrary receive usage pattern.</returns>
        public static UsagePattern ArbitraryReceive(MessageType responseType, IEnumerable<string> tags) {
            // A null request makes this receive-only. AddUsagePattern then requires exactly one
            // device message type.
            return new UsagePattern(null, tags, new[] { responseType });
        }

        // I could simplify each factory method above to a single line by using params MessageType[] instead of IEnumerable<MessageType>, but I'm making this a private constructor to prevent empty lists and lists with a single response from being used directly and wasting the other factory methods.
        /// <summary>
        /// Creates a data usage pattern.
        /// </summary>
        /// <param name="requestType">The request (host) message type.</param>
        /// <param name="responseTypes">An enumeration of response (device) message types.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        private UsagePattern(MessageType requestType, IEnumerable<string> tags, IEnumerable<MessageType> responseTypes) {
            // Duplicate responses or tags are rejected before anything is stored. Each check
            // enumerates its sequence twice.
            if(responseTypes.Distinct().Count() != responseTypes.Count()) {
                throw new ArgumentException("Response types must be unique.");
            }
            if(tags.Distinct().Count() != tags.Count()) {
                throw new ArgumentException("Tags must be unique.");
            }

            this.hostMessageType = requestType;
            // Copied into read-only lists, so later changes to the caller's sequences do not reach
            // the pattern.
            this.deviceMessageTypes = new List<MessageType>(responseTypes).AsReadOnly();
            this.tags = new List<string>(tags).AsReadOnly();
        }
    }
}
