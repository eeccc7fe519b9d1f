/*
 * Parses a JSON protocol definition from a stream and rebuilds it through a
 * ProtocolDefinitionBuilder. Sections are read in a fixed order: tags, header types, payload
 * types, request types, response types, then usage patterns. The order matters because later
 * sections refer to earlier ones. Message types find their header type by name, and usage patterns
 * find message types by full header path in two dictionaries keyed with HeaderTypeArrayComparer.
 * The builder and all lookups are instance state reset at the start of each Read, so one reader
 * can be reused, but calls on one instance must not overlap.
 */
using Valvalix.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol
{
    public class JsonProtocolDefinitiontReader : IProtocolDefinitionReader, IStreamReader<ProtocolDefinition>
    {
        private ProtocolDefinitionBuilder m_Builder;

        /// <summary>
        /// Scratch list shared by every ReadMessageFields call. It is cleared on entry and copied
        /// out with ToArray, so returned arrays never alias it.
        /// </summary>
        private List<MessageField> m_MessageArgs;
        private Dictionary<string, Tag> m_Tags;
        private Dictionary<string, HeaderType> m_HeaderTypes;
        /// <summary>
        /// Keyed by each message type's full header path, the group headers and then its own,
        /// compared by header codes. This lets a path of names read from a usage pattern find the
        /// message type added earlier.
        /// </summary>
        private Dictionary<HeaderType[], MessageType> m_RequestTypes;
        private Dictionary<HeaderType[], MessageType> m_ResponseTypes;        

        public JsonProtocolDefinitiontReader()
        {
            m_Builder = new ProtocolDefinitionBuilder();

            m_MessageArgs = new List<MessageField>();
            m_Tags = new Dictionary<string, Tag>();
            m_HeaderTypes = new Dictionary<string, HeaderType>();
            m_RequestTypes = new Dictionary<HeaderType[], MessageType>( new HeaderTypeArrayComparer() );
            m_ResponseTypes = new Dictionary<HeaderType[], MessageType>( new HeaderTypeArrayComparer() );
        }

        /// <summary>
        /// Returns an empty array when "fields" is absent. Each field's type must be the exact name
        /// of a MessageDataType, since Enum.Parse throws on anything else, and a missing name or
        /// type throws on the cast.
        /// </summary>
        private MessageField[] ReadMessageFields( JObject scopeJObject )
        {
            if ( scopeJObject.ContainsKey( "fields" ) )
            {
                var fieldsJArray = (JArray) scopeJObject["fields"];

                m_MessageArgs.Clear();

                foreach ( var messageArgToken in fieldsJArray )
                {
                    JObject messageArgObject = (JObject) messageArgToken;

                    var nameObject = (JValue) messageArgObject["name"];
                    var typeObject = (JValue) messageArgObject["type"];

                    string name = (string) nameObject.Value;
                    MessageDataType type = (MessageDataType) Enum.Parse( typeof( MessageDataType ), (string) typeObject.Value );

                    bool discard = false; //false by default

                    if (messageArgObject.ContainsKey("discard"))
                    {
                        var discardObject = (JValue) messageArgObject["discard"];
                        discard = (bool) discardObject;
                    }

                    var messageField = new MessageField( name, type, discard );

                    m_MessageArgs.Add( messageField );
                }

                return m_MessageArgs.ToArray();
            }

            return new MessageField[ 0 ];
        }

        /// <summary>
        /// Always returns a new list, empty when "tags" is absent. Each element is taken as a
        /// string value.
        /// </summary>
        private List<string> ReadTagsArray( JObject parentObject )
        {
            var tagList = new List<string>();

            if ( parentObject.ContainsKey( "tags" ) )
            {
                var tagsObject = (JArray) parentObject["tags"];

                tagList.AddRange( tagsObject.Select( x => (string)( (JValue) x).Value ) );
            }

            return tagList;
        }

        /// <summary>
        /// A tag whose type is not a CommunicationType name, or whose buffer does not parse as an
        /// integer, is neither stored nor passed to the builder. A repeated tag name throws from
        /// Dictionary.Add.
        /// </summary>
        private void ReadTag( JObject tagObject, Action<Tag> add )
        {
            var nameObject = (JValue) tagObject["name"];
            var typeObject = (JValue) tagObject["type"];
            var bufferObject = (JValue) tagObject["buffer"];

            string name = (string) nameObject.Value;
            CommunicationType type;
            int bufferLength;

            if ( Enum.TryParse( (string) typeObject.Value, out type ) && int.TryParse( (string)bufferObject, out bufferLength ) )
            {
                var tag = new Tag( name, type, bufferLength );

                m_Tags.Add(name, tag);
                add.Invoke( tag );
            }
        }

        /// <summary>
        /// Header names must be unique, because Dictionary.Add throws on a repeat, and later
        /// sections resolve headers by this name. The code must fit a byte: a code of 10 reads as
        /// 10, while 300 throws in Convert.ToByte.
        /// </summary>
        private void ReadHeaderType( JObject headerTypeObject, Action<HeaderType> add )
        {
            var nameObject = (JValue) headerTypeObject["name"];
            var codeObject = (JValue) headerTypeObject["code"];

            string name = (string) nameObject.Value;
            byte code = Convert.ToByte(codeObject.Value);

            var tags = ReadTagsArray(headerTypeObject);

            var headerType = new HeaderType( name, code, tags );

            m_HeaderTypes.Add( name, headerType );

            add.Invoke( headerType );
        }

        /// <summary>
        /// Picks the pattern kind by counting. Without "sends", the pattern is ArbitraryReceive on
        /// the first receive. With "sends", no receives gives SendOnly, one gives SendReceive, and
        /// more give IndeterminateSendReceive. For example, a wakeup path with two receive paths
        /// becomes IndeterminateSendReceive. A pattern with neither property fails at
        /// receiveTypes[0].
        /// </summary>
        private void ReadUsagePattern( JObject usagePatternObject, Action<UsagePattern> add )
        {
            // Turns a list of header names into header types and looks up the message type by that
            // path. An unknown name or path throws KeyNotFoundException, which is why usage
            // patterns are read after both message type sections.
            MessageType GetMessageType( JArray headerTypeJArray, Dictionary<HeaderType[], MessageType> dictionary )
            {
                var headerArray = new List<string>();

                foreach ( JValue header in headerTypeJArray )
                {
                    headerArray.Add( (string) header );
                }

                var headerTypeArray = headerArray.Select( re => m_HeaderTypes[ re ] );
            
                return dictionary[headerTypeArray.ToArray()];
            }
            
            MessageType sendType = null;

            if ( usagePatternObject.ContainsKey( "sends" ) )
            {
                sendType = GetMessageType( (JArray) usagePatternObject["sends"], m_RequestTypes );
            }

            List<MessageType> receiveTypes = new List<MessageType>();

            if ( usagePatternObject.ContainsKey( "receives" ) )
            {
                foreach ( var receiveType in (JArray) usagePatternObject["receives"] )
                {
                    JArray receiveJArray = (JArray) receiveType;

                    receiveTypes.Add( GetMessageType( receiveJArray, m_ResponseTypes ) );
                }
            }

            var tags = ReadTagsArray( usagePatternObject );

            UsagePattern usagePattern;

            if ( sendType == null )
            {
                usagePattern = UsagePattern.ArbitraryReceive( receiveTypes[0], tags );
            }
            else
            {
                if ( receiveTypes.Count == 0 )
                { 
                    usagePattern = UsagePattern.SendOnly( sendType, tags );
                }
                else if ( receiveTypes.Count == 1 )
                {
                    usagePattern = UsagePattern.SendReceive( sendType, receiveTypes[ 0 ], tags );
                }
                else
                { 
                    usagePattern = UsagePattern.IndeterminateSendReceive( sendType, receiveTypes.ToArray(), tags );
                }
            }

            add.Invoke( usagePattern );
        }

        /// <summary>
        /// A group wraps the enclosing group, or null at top level, in a new MessageTypeGroup and
        /// reads its elements recursively with it. A group whose header name is unknown is skipped
        /// together with everything inside it.
        /// </summary>
        private void ReadMessageTypeGroup( JObject messageTypeGroupObject, Action<MessageType> add, MessageTypeGroup group )
        {
            var headerName = (string) ( (JValue) messageTypeGroupObject["header"] ).Value;
            HeaderType groupHeader;

            if ( m_HeaderTypes.TryGetValue( headerName, out groupHeader ) )
            { 
                group = new MessageTypeGroup( group, groupHeader );

                var messageTypeTokens = (JArray) messageTypeGroupObject["elements"];

                ReadMessageTypes( messageTypeTokens, add, group );
            }
        }

        /// <summary>
        /// A message whose header name is not a known header type is skipped without error, so it
        /// never reaches the builder or the path dictionaries.
        /// </summary>
        private void ReadMessageType( JObject messageTypeObject, Action<MessageType> add, MessageTypeGroup group )
        {
            var nameObject =   (JValue) messageTypeObject["name"];
            var headerObject = (JValue) messageTypeObject["header"];
            var paddingObject = messageTypeObject.ContainsKey("padding") ? (JValue)messageTypeObject["padding"] : null;
            var dataBytesObject = messageTypeObject.ContainsKey("dataBytes") ? (JValue)messageTypeObject["dataBytes"] : null;

            var tags = ReadTagsArray( messageTypeObject );

            string name = (string) nameObject.Value;
            string headerString = (string) headerObject.Value;
            // dataLength stays null when "dataBytes" is absent, which selects the fields-only
            // construction below. Padding defaults to 0.
            uint? dataLength = dataBytesObject != null ? Convert.ToUInt32(dataBytesObject.Value) : null;
            uint paddingBytes = paddingObject == null ? 0 : Convert.ToUInt32(paddingObject.Value);


            HeaderType type;

            if ( m_HeaderTypes.TryGetValue( headerString, out type ) )
            {
                MessageField[] fields =  ReadMessageFields(messageTypeObject);

                MessageType messageType;

                if (dataLength != null)
                {                  
                    // Without fields, "dataBytes" is the message's fixed size; otherwise it is
                    // checked against the fixed data bytes the fields need.
                    messageType = fields.Length == 0
                        ? new MessageType(group, name, type, tags, fixedDataBytes: dataLength.Value, padding: paddingBytes)
                        : new MessageType(group, name, type, tags, paddingBytes, fields);
                    Assert.MessageLengthIsSufficient(messageType.fixedDataBytes, (int)dataLength, "Message");
                }
                else
                {
                    messageType = new MessageType(group, name, type, tags, paddingBytes, fields);                 
                }

                add.Invoke( messageType );
            }
        }

        /// <summary>
        /// An element with a "name" is a message type. Anything else is read as a group, matching
        /// the writer, whose group objects hold only "header" and "elements".
        /// </summary>
        private void ReadMessageTypes( JArray jArray, Action<MessageType> add, MessageTypeGroup group )
        {
            foreach ( JToken jToken in jArray )
            {
                var jObj =  (JObject) jToken;

                if ( jObj.ContainsKey( "name" ) )
                {
                    ReadMessageType( jObj, add, group );
                }
                else
                {
                    ReadMessageTypeGroup( jObj, add, group );
                }
            }
        }
        ProtocolDefinition IStreamReader<ProtocolDefinition>.Read( in Stream stream ) => Read( in stream );

        /// <inheritdoc />
        public ProtocolDefinition Read( in Stream stream )
        {
            // A new builder and empty name lookups, so each call builds a new definition.
            m_Builder = new ProtocolDefinitionBuilder();
            m_Tags.Clear();
            m_HeaderTypes.Clear();
            m_RequestTypes.Clear();
            m_ResponseTypes.Clear();

            using ( var reader = new JsonTextReader( new StreamReader( stream ) ) )
            {
                // The whole document is loaded into memory first. The root must be a JSON object,
                // or the cast throws.
                JObject rootObject = (JObject) JToken.ReadFrom( reader );

                var tagsArray = (JArray) rootObject["tags"] ?? new JArray();
                var headerTypesArray = (JArray) rootObject["headerTypes"] ?? new JArray();
                var payloadTypesArray = (JArray) rootObject["payloadTypes"] ?? new JArray();
                // requestTypes and usagePatterns get no empty default here; they are null-checked
                // where they are read instead.
                var requestTypesArray = (JArray) rootObject["requestTypes"];
                var responseTypesArray = (JArray) rootObject["responseTypes"] ?? new JArray();
                var usagePatternsArray = (JArray) rootObject["usagePatterns"];

                // The writer leaves out empty sections; a missing one reads as empty.
                foreach ( JObject tagType in tagsArray )
                {
                    ReadTag( tagType, m_Builder.AddTag );
                }

                foreach ( JObject headerType in headerTypesArray )
                {
                    ReadHeaderType( headerType, m_Builder.AddHeaderType );
                }

                foreach ( JObject payloadType in payloadTypesArray )
                {
                    m_Builder.AddPayloadType( new PayloadType( (string) payloadType["name"], ReadMessageFields( payloadType ) ) );
                }

                if ( requestTypesArray != null )
                {
                    // Each message type is registered under its full header path before any usage
                    // pattern is read. A second message with the same path throws from
                    // Dictionary.Add.
                    ReadMessageTypes( requestTypesArray, m => {
                        m_RequestTypes.Add( m.GetFullHeaderTypeArray(), m );
                        m_Builder.AddHostMessageType( m );
                    }, null );
                }

                // Response types have their own dictionary, so a request and a response may share
                // one header path.
                ReadMessageTypes( responseTypesArray, m => {
                    m_ResponseTypes.Add( m.GetFullHeaderTypeArray(), m );
                    m_Builder.AddDeviceMessageType( m );
                }, null );

                if ( usagePatternsArray != null )
                {
                    foreach ( JObject usagePatternType in usagePatternsArray )
                    {
                        ReadUsagePattern( usagePatternType, m_Builder.AddUsagePattern );
                    }
                }
            }

            return m_Builder.GetProtocolDefinition();
        }
    }
}
