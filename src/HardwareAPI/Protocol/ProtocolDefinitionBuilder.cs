using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol {
    /// <summary>
    /// Registers the parts of a protocol under uniqueness checks. Each Add either records the value
    /// in every index or throws and leaves all of them as they were.
    /// </summary>
    public class ProtocolDefinitionBuilder {
        /// <summary>
        /// Arrays compare by reference by default, so a freshly built header array would never find
        /// an existing key. This comparer matches sequences by their contents instead.
        /// </summary>
        private class HeaderTypeArrayComparer : IEqualityComparer<HeaderType[]> {
            public bool Equals(HeaderType[] x, HeaderType[] y) {
                if(x == null || y == null) {
                    return x == y;
                }
                return x.SequenceEqual(y);
            }

            /// <summary>
            /// Must agree with Equals: equal sequences give equal hashes. The ordered combine makes
            /// the same types in a different order hash differently, matching SequenceEqual's order
            /// sensitivity.
            /// </summary>
            public int GetHashCode(HeaderType[] obj) {
                unchecked {
                    var hash = 17;
                    foreach(var headerType in obj) {
                        hash = hash * 31 + EqualityComparer<HeaderType>.Default.GetHashCode(headerType);
                    }
                    return hash;
                }
            }
        }

        private Dictionary<string, Tag> m_TagNames;
        private HashSet<Tag> m_Tags;

        private Dictionary<string, HeaderType> m_HeaderTypeNames;
        private Dictionary<byte, HeaderType> m_HeaderTypeCodes;
        private HashSet<HeaderType> m_HeaderTypes;

        private Dictionary<string, PayloadType> m_PayloadTypeNames;
        private HashSet<PayloadType> m_PayloadTypes;

        private Dictionary<string, MessageType> m_HostMessageNames;
        private Dictionary<HeaderType[], MessageType> m_HostMessageHeaderTypes;
        private HashSet<MessageType> m_HostMessageTypes;

        private Dictionary<string, MessageType> m_DeviceMessageNames;
        private Dictionary<HeaderType[], MessageType> m_DeviceMessageHeaderTypes;
        private HashSet<MessageType> m_DeviceMessageTypes;

        private Dictionary<(string TagConcatenation, MessageType), UsagePattern> m_UsagePatternMessageTypes;
        private HashSet<UsagePattern> m_UsagePatterns;

        private ProtocolDefinition m_Protocol;

        /// <summary>
        /// Runs the operations in order. On the first failure, it undoes only the earlier ones,
        /// newest first, then throws that operation's message. The failed operation's compensation
        /// is never run: it changed nothing, and removing its key would delete the entry that
        /// already owned it.
        /// </summary>
        private static void AddAtomic(params (Func<bool> operation, Action compensation, string errorMessage)[] operations) {
            for (int i = 0; i < operations.Length; ++i) {
                var operation = operations[i];
                if(!operation.operation()) {
                    for(int x = i - 1; x >= 0; --x) {
                        operations[x].compensation();
                    }
                    throw new InvalidOperationException(operation.errorMessage);
                }
            }
        }

        /// <summary>
        /// On a duplicate, Add returns false and leaves the set unchanged, so the compensation only
        /// ever removes a value this call added.
        /// </summary>
        private static (Func<bool> operation, Action compensation, string errorMessage) AddUnique<T>(HashSet<T> set, T value, string message) => (
            () => {
                return set.Add(value);
            },
            () => {
                set.Remove(value);
            },
            message
        );

        private static (Func<bool> operation, Action compensation, string errorMessage) AddUnique<TKey, TValue>(Dictionary<TKey, TValue> set, TKey key, TValue value, string message) => (
            () => {
                // Checked first because Dictionary.Add would throw ArgumentException on a
                // duplicate key. That would skip the rollback of earlier steps and lose the
                // intended message.
                if(set.ContainsKey(key)) {
                    return false;
                }
                set.Add(key, value);
                return true;
            },
            () => {
                set.Remove(key);
            },
            message
        );

        /// <summary>
        /// These expose the live sets, so later registrations show up through them.
        /// </summary>
        public IEnumerable<HeaderType> headerTypes { get => m_HeaderTypes; }
        public IEnumerable<MessageType> requestTypes { get => m_HostMessageTypes; }
        public IEnumerable<MessageType> responseTypes { get => m_DeviceMessageTypes; }
        public IEnumerable<UsagePattern> usagePatterns { get => m_UsagePatterns; }

        public ProtocolDefinitionBuilder() {
            m_TagNames = new Dictionary<string, Tag>();
            m_Tags = new HashSet<Tag>();

            m_HeaderTypeCodes = new Dictionary<byte, HeaderType>();
            m_HeaderTypeNames = new Dictionary<string, HeaderType>();
            m_HeaderTypes = new HashSet<HeaderType>();

            m_PayloadTypeNames = new Dictionary<string, PayloadType>();
            m_PayloadTypes = new HashSet<PayloadType>();

            m_HostMessageHeaderTypes = new Dictionary<HeaderType[], MessageType>(new HeaderTypeArrayComparer());
            m_HostMessageNames = new Dictionary<string, MessageType>();
            m_HostMessageTypes = new HashSet<MessageType>();

            m_DeviceMessageHeaderTypes = new Dictionary<HeaderType[], MessageType>(new HeaderTypeArrayComparer());
            m_DeviceMessageNames = new Dictionary<string, MessageType>();
            m_DeviceMessageTypes = new HashSet<MessageType>();

            m_UsagePatternMessageTypes = new Dictionary<(string, MessageType), UsagePattern>();
            m_UsagePatterns = new HashSet<UsagePattern>();
        }

        /// <summary>
        /// Wraps the header in a one-element array, so it only finds message types whose full
        /// header sequence has exactly one entry.
        /// </summary>
        public bool TryGetDeviceMessageTypeForHeader(HeaderType headerType, out MessageType responseType) {
            return m_DeviceMessageHeaderTypes.TryGetValue(new[] { headerType }, out responseType);
        }

        public bool TryGetDeviceMessageTypeForHeaders(HeaderType[] headerTypes, out MessageType responseType) {
            return m_DeviceMessageHeaderTypes.TryGetValue(headerTypes, out responseType);
        }

        public bool TryGetHostMessageTypeForHeader(HeaderType headerType, out MessageType requestType) {
            return m_HostMessageHeaderTypes.TryGetValue(new[] { headerType }, out requestType);
        }

        public bool TryGetHostMessageTypeForHeaders(HeaderType[] headerTypes, out MessageType requestType) {
            return m_HostMessageHeaderTypes.TryGetValue(headerTypes, out requestType);
        }

        /// <summary>
        /// Tags are joined in the order given, so a lookup must list them in the same order as the
        /// registered pattern. For example, "a,b" does not match "b,a".
        /// </summary>
        public bool TryGetUsagePatternForMessageAndTags(MessageType messageType, IEnumerable<string> tags, out UsagePattern usagePattern) {
            var index = (TagConcatenation: string.Join(",", tags), messageType);
            return m_UsagePatternMessageTypes.TryGetValue(index, out usagePattern);
        }

        public void AddTag(Tag tag) {
            AddAtomic(
                AddUnique(m_TagNames, tag.name, tag, "Tag name already in use."),
                AddUnique(m_Tags, tag, "Tag already defined.")
            );
            SetDirty();
        }

        public void AddHeaderType(HeaderType headerType) {
            AddAtomic(
                AddUnique(m_HeaderTypeNames, headerType.name, headerType, "Header name already in use."),
                AddUnique(m_HeaderTypes, headerType, "Header type already defined.")
                );
            SetDirty();
        }

        public void AddPayloadType(PayloadType payloadType) {
            AddAtomic(
                AddUnique(m_PayloadTypeNames, payloadType.name, payloadType, "Payload name already in use."),
                AddUnique(m_PayloadTypes, payloadType, "Payload type already defined.")
                );
            SetDirty();
        }
        /// <summary>
        /// Adds a request type to the protocol.
        /// </summary>
        /// <param name="messageType">The MessageType to add.</param>
        /// <exception cref="InvalidOperationException">Thrown if the message's header type is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message's header sequence is already in use for another request type.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message's name is already in use for another request type.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message is identical to another request type.</exception>
        public void AddHostMessageType(MessageType messageType) {
            // Only the message's own header type is checked here; it must already have been added
            // with AddHeaderType.
            if(!m_HeaderTypes.Contains(messageType.headerType)) {
                throw new InvalidOperationException("Header type must be defined before its request type.");
            }
            // If the name or instance check fails, the header-sequence entry added first is
            // removed again.
            AddAtomic(
                AddUnique(m_HostMessageHeaderTypes, messageType.GetFullHeaderTypeArray(), messageType, "Host message header sequence already in use."),
                AddUnique(m_HostMessageNames, messageType.name, messageType, "Host message name already in use."),
                AddUnique(m_HostMessageTypes, messageType, "Host message type already defined.")
                );
            SetDirty();
        }

        /// <summary>
        /// Adds a response type to the protocol.
        /// </summary>
        /// <param name="messageType">The MessageType to add.</param>
        /// <exception cref="InvalidOperationException">Thrown if the message's header type is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message's header sequence is already in use for another response type.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message's name is already in use for another response type.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the message is identical to another response type.</exception>
        public void AddDeviceMessageType(MessageType messageType) {
            if(!m_HeaderTypes.Contains(messageType.headerType)) {
                throw new InvalidOperationException("Header type must be defined before its response type.");
            }
            AddAtomic(
                AddUnique(m_DeviceMessageHeaderTypes, messageType.GetFullHeaderTypeArray(), messageType, "Device message header sequence already in use."),
                AddUnique(m_DeviceMessageNames, messageType.name, messageType, "Device message name already in use."),
                AddUnique(m_DeviceMessageTypes, messageType, "Device message type already defined.")
                );
            SetDirty();
        }

        /// <summary>
        /// Adds a usage pattern to the protocol, associating one request type with one or more response types, and set of tags.
        /// </summary>
        /// <param name="usagePattern">The UsagePattern to add.</param>
        /// <exception cref="InvalidOperationException">Thrown if the usage pattern's request type is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the usage pattern's response type is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the usage pattern's request type is already used for the given tag set.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the usage pattern's response type is already used for the given tag set.</exception>
        public void AddUsagePattern(UsagePattern usagePattern) {
            // A null host message type marks a receive-only pattern, as built by ArbitraryReceive.
            if(usagePattern.hostMessageType != null) {
                if(!m_HostMessageTypes.Contains(usagePattern.hostMessageType)) {
                    throw new InvalidOperationException("Host message type must be defined before its usage pattern.");
                }
                // Every response type must already be registered as a device message type. An
                // empty list, as from SendOnly, passes.
                foreach(var responseType in usagePattern.deviceMessageTypes) {
                    if(!m_DeviceMessageTypes.Contains(responseType)) {
                        throw new InvalidOperationException("Device message type must be defined before its usage pattern.");
                    }
                }
                // Keyed by tags and request type, so one request type can have several patterns
                // only under different tag lists.
                var index = (TagConcatenation: string.Join(",", usagePattern.tags), usagePattern.hostMessageType);
                AddAtomic(
                    AddUnique(m_UsagePatternMessageTypes, index, usagePattern, "Host message header already in use for given tag set."),
                    AddUnique(m_UsagePatterns, usagePattern, "Usage pattern already defined.")
                    );
            } else {
                // Receive-only patterns have no request type to key on, so exactly one device
                // message type is required to stand in for it.
                if(usagePattern.deviceMessageTypes.Count != 1) {
                    throw new InvalidOperationException($"Receive-only usage patterns must define exactly one device message type, {usagePattern.deviceMessageTypes.Count} rovided.");
                }
                // Shares one dictionary with host patterns. The second part of the key is a device
                // message type here and a host message type above.
                var index = (TagConcatenation: string.Join(",", usagePattern.tags), usagePattern.deviceMessageTypes[0]);
                AddAtomic(
                    AddUnique(m_UsagePatternMessageTypes, index, usagePattern, "Device message header already in use for given tag set."),
                    AddUnique(m_UsagePatterns, usagePattern, "Usage pattern already defined.")
                    );
            }
            SetDirty();
        }

        private void SetDirty() {
            m_Protocol = null;
        }

        private bool CheckDirty() {
            return m_Protocol == null;
        }

        /// <summary>
        /// Returns the cached definition and builds one only when none is cached.
        /// </summary>
        public ProtocolDefinition GetProtocolDefinition() {
            if(CheckDirty()) {
                // The trees are not kept; these calls are made only for what the MessageTypeTree
                // constructor does with each set.
                new MessageTypeTree(m_DeviceMessageTypes);
                new MessageTypeTree(m_HostMessageTypes);
                m_Protocol = new ProtocolDefinition(
                    m_Tags,
                    m_HeaderTypes,
                    m_PayloadTypes,
                    m_HostMessageTypes,
                    m_DeviceMessageTypes,
                    m_UsagePatterns
                );
            }
            return m_Protocol;
        }

        /// <summary>
        /// Clears all request and response types from the protocol definition. 
        /// </summary>
        /// <remarks>This is intended for creating updated, backwards-compatible protocol definitions.</remarks>
        public void Clear() {
            // The message types go with their name and header-sequence indexes, and the usage
            // patterns that refer to them; tags, header types and payload types stay.
            m_HostMessageNames.Clear();
            m_HostMessageHeaderTypes.Clear();
            m_HostMessageTypes.Clear();
            m_DeviceMessageNames.Clear();
            m_DeviceMessageHeaderTypes.Clear();
            m_DeviceMessageTypes.Clear();
            m_UsagePatternMessageTypes.Clear();
            m_UsagePatterns.Clear();
            SetDirty();
        }
    }
}
