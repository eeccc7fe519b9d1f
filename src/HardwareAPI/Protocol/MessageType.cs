/*
 * Describes one protocol message: name, optional group, header type, read-only tags, field layout,
 * fixed data byte count and padding. Every public constructor funnels through the private one,
 * which rejects duplicate tags and stores the scalar values. Constructors that take fields then
 * build or borrow a MessageFields set and overwrite fixedDataBytes with the sum of the field byte
 * lengths. Constructors taking explicit byte counts leave fields unset, so it stays null for those
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol {
    public class MessageType : IQualified, IPayloadType {
        /// <summary>
        /// Sums each field's type byte length, so a 1-byte and a 4-byte field give 5 and an empty
        /// set gives 0; this replaces the 0 passed down the constructor chain.
        /// </summary>
        private static int CountDataBytes(MessageFields fields) {
            var count = 0;
            for(int i = 0; i < fields.Count; ++i) {
                count += (int)fields[i].type.ByteLength();
            }
            return count;
        }

        public MessageTypeGroup group { get; }
        public string name { get; }
        public HeaderType headerType { get; }
        public int fixedDataBytes { get; }
        public int padding { get; }
        public MessageFields fields { get; }
        public IReadOnlyList<string> tags { get; }

        /// <summary>
        /// Creates a message type.
        /// </summary>
        /// <param name="group">The group to which this message type belongs.</param>
        /// <param name="name">The name of the message type.</param>
        /// <param name="headerType">The header type of the message and its payload.</param>
        /// <param name="tags">A collection of directional tags that apply to this message.</param>
        private MessageType(MessageTypeGroup group, string name, HeaderType headerType, uint fixedDataBytes, uint padding, IEnumerable<string> tags) {
            // Compares the distinct count with the total count, so tags a, b, a give 2 against 3
            // and throw.
            if(tags.Distinct().Count() != tags.Count()) {
                throw new ArgumentException("Tags must be unique.");
            }
            this.group = group;
            this.name = name;
            this.headerType = headerType;
            // Stored as int; the field-based constructors overwrite this value after chaining.
            this.fixedDataBytes = (int)fixedDataBytes;
            this.padding = (int)padding;
            // Copies the tags into a new list before wrapping it, so later changes to the caller's
            // collection do not show through tags.
            this.tags = new List<string>(tags).AsReadOnly();
        }

        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, PayloadType payloadType) :
            this(group, name, headerType, 0, 0, tags) {
            // Shares the payload type's existing field set rather than building a new one, then
            // counts its bytes.
            fields = payloadType.fields;
            fixedDataBytes = CountDataBytes(payloadType.fields);
        }

        public MessageType(string name, HeaderType headerType, IEnumerable<string> tags, uint fixedDataBytes = 0, uint padding = 0) :
            this(null, name, headerType, fixedDataBytes, padding, tags) {
        }

        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, uint fixedDataBytes = 0, uint padding = 0) :
            this(group, name, headerType, fixedDataBytes, padding, tags) {
        }
        
        public MessageType(string name, HeaderType headerType, IEnumerable<string> tags, params MessageField[] fields) :
            this(name, headerType, tags, 0, 0) {
            // Runs after the chained constructor has set name and a null group, and passes this
            // message itself to the new field set.
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        public MessageType(string name, HeaderType headerType, IEnumerable<string> tags, params (string name, MessageDataType type)[] fields) :
            this(name, headerType, tags, 0, 0) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        /// <summary>
        /// Chains to the grouped constructor with zero bytes and padding, then derives the byte
        /// count from the fields.
        /// </summary>
        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, params MessageField[] fields) :
            this(group, name, headerType, tags, 0, 0) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, params (string name, MessageDataType type)[] fields) :
            this(group, name, headerType, tags, 0, 0) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        /// <summary>
        /// Padding passes through the chain unchanged while the byte count is recomputed from the
        /// fields; padding is not added to fixedDataBytes.
        /// </summary>
        public MessageType(string name, HeaderType headerType, IEnumerable<string> tags, uint padding, params MessageField[] fields) :
            this(name, headerType, tags, 0, padding) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        public MessageType(string name, HeaderType headerType, IEnumerable<string> tags, uint padding, params (string name, MessageDataType type)[] fields) :
            this(name, headerType, tags, 0, padding) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, uint padding, params MessageField[] fields) :
            this(group, name, headerType, tags, 0, padding) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }

        /// <summary>
        /// Grouped counterpart of the padded tuple overload; every field-taking constructor ends
        /// with the same build-then-count pair of steps.
        /// </summary>
        public MessageType(MessageTypeGroup group, string name, HeaderType headerType, IEnumerable<string> tags, uint padding, params (string name, MessageDataType type)[] fields) :
            this(group, name, headerType, tags, 0, padding) {
            this.fields = new MessageFields(MessageFieldsType.Message, this, fields);
            this.fixedDataBytes = CountDataBytes(this.fields);
        }
    }
}
