/*
 * Serializes a protocol definition to indented JSON on a stream, in the shape the reader in this
 * namespace parses. The root object holds tags, headerTypes, payloadTypes, requestTypes,
 * responseTypes and usagePatterns arrays, and any of them is left out when empty. Tags, header
 * types and payload types are written as flat lists of objects. Host and device message types are
 * each rebuilt into a MessageTypeTree and written by its traversal, so that groups become nested
 * objects. Usage patterns refer to message types by header-name paths instead of repeating them.
 * Optional members such as dataBytes, padding, discard and tags appear only when they hold a
 * non-default value.
 */
using Valvalix.IO;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class JsonProtocolDefinitionWriter : IProtocolDefinitionWriter, IStreamWriter<ProtocolDefinition>
    {
        /// <summary>
        /// An empty list writes no "tags" property at all. The reader treats a missing "tags" as an
        /// empty list, so both forms read back the same.
        /// </summary>
        private void WriteTags( JsonWriter jsonWriter, IReadOnlyList<string> tags )
        {
            if ( tags.Count > 0 )
            {
                jsonWriter.WritePropertyName( "tags" );
                jsonWriter.WriteStartArray();

                foreach ( string tag in tags )
                {
                    jsonWriter.WriteValue( tag );
                }

                jsonWriter.WriteEndArray();
            }
        }

        /// <summary>
        /// Name, type and buffer length are always written. The reader builds a tag only when the
        /// type parses as a CommunicationType and the buffer parses as an integer; otherwise it
        /// drops the tag.
        /// </summary>
        private void WriteTag( JsonWriter jsonWriter, Tag tag )
        {
            jsonWriter.WriteStartObject();

            jsonWriter.WritePropertyName( "name" );
            jsonWriter.WriteValue( tag.name );

            jsonWriter.WritePropertyName( "type" );
            // Written by enum name, the form the reader parses.
            jsonWriter.WriteValue( tag.communicationType.ToString() );

            jsonWriter.WritePropertyName( "buffer" );
            jsonWriter.WriteValue( tag.bufferLength );

            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// The code is written as a number. The reader converts it back with Convert.ToByte, so a
        /// code outside 0–255 writes fine but fails to read.
        /// </summary>
        private void WriteHeaderType( JsonWriter jsonWriter, HeaderType headerType )
        {
            jsonWriter.WriteStartObject();

            jsonWriter.WritePropertyName( "name" );
            jsonWriter.WriteValue( headerType.name );

            jsonWriter.WritePropertyName( "code" );
            jsonWriter.WriteValue( headerType.code );

            WriteTags( jsonWriter, headerType.tags );

            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// A usage pattern is written as an optional "sends" path, an optional list of "receives"
        /// paths, and tags. From these the reader picks the pattern kind again by counting.
        /// </summary>
        private void WriteUsagePattern( JsonWriter jsonWriter, UsagePattern usagePattern )
        {
            jsonWriter.WriteStartObject();

            // A message is named by the header names of its groups and its own, outermost first,
            // as the reader looks it up. Patterns with no host message get no "sends".
            void WriteHeaderPath( MessageType messageType )
            {
                jsonWriter.WriteStartArray();
                foreach ( var headerType in messageType.GetFullHeaderTypeArray() )
                {
                    jsonWriter.WriteValue( headerType.name );
                }
                jsonWriter.WriteEndArray();
            }

            if ( usagePattern.hostMessageType != null )
            {
                jsonWriter.WritePropertyName( "sends" );
                WriteHeaderPath( usagePattern.hostMessageType );
            }

            // "receives" holds one header path per device message; none gives no property.
            if ( usagePattern.deviceMessageTypes.Count > 0 )
            {
                jsonWriter.WritePropertyName( "receives" );
                jsonWriter.WriteStartArray();

                foreach ( var receiveType in usagePattern.deviceMessageTypes )
                {
                    WriteHeaderPath( receiveType );
                }

                jsonWriter.WriteEndArray();
            }

            // Pattern tags come after the message references and are omitted when empty, like
            // every tag list.
            WriteTags( jsonWriter, usagePattern.tags );

            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// Always writes the "fields" property, even for an empty collection, so callers check the
        /// count first to leave it out. Each field's data type is written by enum name for the
        /// reader's Enum.Parse. "discard" appears only when true, because the reader defaults it to
        /// false.
        /// </summary>
        private void WriteFieldsArrayProperty( JsonWriter jsonWriter, MessageFields fields )
        {
            jsonWriter.WritePropertyName( "fields" );
            jsonWriter.WriteStartArray();

            foreach ( var field in fields )
            {
                jsonWriter.WriteStartObject();

                jsonWriter.WritePropertyName( "name" );
                jsonWriter.WriteValue( field.name );

                jsonWriter.WritePropertyName( "type" );
                jsonWriter.WriteValue( field.type.ToString() );

                if (field.discard)
                {
                    jsonWriter.WritePropertyName( "discard" );
                    jsonWriter.WriteValue( true );
                }

                jsonWriter.WriteEndObject();
            }

            jsonWriter.WriteEndArray();
        }

        /// <summary>
        /// A payload type with no fields is written as just its name, and the reader then gives it
        /// an empty field array.
        /// </summary>
        private void WritePayloadType( JsonWriter jsonWriter, PayloadType payloadType )
        {
            jsonWriter.WriteStartObject();

            jsonWriter.WritePropertyName( "name" );
            jsonWriter.WriteValue( payloadType.name );

            if ( payloadType.fields.Count > 0 )
            {
                WriteFieldsArrayProperty( jsonWriter, payloadType.fields );
            }

            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// Only the message's own header name is written here. The header names of its enclosing
        /// groups come from the group objects around it, and the reader rebuilds the full path from
        /// that nesting.
        /// </summary>
        private void WriteMessageType( JsonWriter jsonWriter, MessageType messageType )
        {
            jsonWriter.WriteStartObject();


            jsonWriter.WritePropertyName( "name" );
            jsonWriter.WriteValue( messageType.name );

            jsonWriter.WritePropertyName( "header" );
            jsonWriter.WriteValue( messageType.headerType.name );

            WriteTags( jsonWriter, messageType.tags );


            // A zero dataBytes or padding is left out. The reader then takes padding as 0 and,
            // with no dataBytes, builds the message from its fields alone.
            if (messageType.fixedDataBytes > 0)
            {        
                jsonWriter.WritePropertyName("dataBytes");
                jsonWriter.WriteValue(messageType.fixedDataBytes);                                          
            }


            if (messageType.padding > 0)
            {
                jsonWriter.WritePropertyName("padding");
                jsonWriter.WriteValue(messageType.padding);
            }

            if ( messageType.fields.Count > 0 )
            {
                WriteFieldsArrayProperty( jsonWriter, messageType.fields );
            }

            jsonWriter.WriteEndObject();
        }

        /// <summary>
        /// Traverse takes three callbacks. The first opens a group object holding the group's
        /// header name and an "elements" array. The second writes a message type into the innermost
        /// open array. The third closes that array and object. The opens and closes must pair up,
        /// or the nesting the reader walks is broken.
        /// </summary>
        private void WriteMessageTypeTree( JsonWriter jsonWriter, MessageTypeTree messageTypeTree )
        {
            messageTypeTree.Traverse(
                messageTypeGroup => {
                    jsonWriter.WriteStartObject();

                     jsonWriter.WritePropertyName( "header" );
                     jsonWriter.WriteValue( messageTypeGroup.headerType.name );
                     jsonWriter.WritePropertyName( "elements" );
                     jsonWriter.WriteStartArray();
                },
                messageType => WriteMessageType( jsonWriter, messageType ),
                () => {
                    jsonWriter.WriteEndArray();
                    jsonWriter.WriteEndObject();
                }
            );
        }
        /// <inheritdoc />
        void IStreamWriter<ProtocolDefinition>.Write( in ProtocolDefinition data, in Stream stream ) => Write( in data, in stream );

        /// <inheritdoc />
        public void Write( in ProtocolDefinition protocol, in Stream stream )
        {
            // Disposing the JsonTextWriter also disposes the StreamWriter beneath it, and with
            // Json.NET's default settings the caller's stream is closed too once Write returns.
            using ( var writer = new JsonTextWriter( new StreamWriter( stream ) ) )
            {
                writer.Indentation = 2;
                writer.IndentChar = ' ';
                writer.Formatting = Formatting.Indented;

                writer.WriteStartObject();

                if ( protocol.tags.Count > 0 )
                {
                    writer.WritePropertyName( "tags" );
                    writer.WriteStartArray();

                    foreach ( var tag in protocol.tags )
                    {
                        WriteTag( writer, tag );
                    }

                    writer.WriteEndArray();
                }

                if ( protocol.headerTypes.Count > 0 )
                {
                    writer.WritePropertyName( "headerTypes" );
                    writer.WriteStartArray();

                    foreach ( var headerType in protocol.headerTypes )
                    {
                        WriteHeaderType( writer, headerType );
                    }

                    writer.WriteEndArray();
                }

                if ( protocol.payloadTypes.Count > 0 )
                {
                    writer.WritePropertyName( "payloadTypes" );
                    writer.WriteStartArray();

                    foreach ( var payloadType in protocol.payloadTypes )
                    {
                        WritePayloadType( writer, payloadType );
                    }

                    writer.WriteEndArray();
                }

                if ( protocol.hostMessageTypes.Count > 0 )
                {
                    // The flat list of host message types is turned back into group nesting, so
                    // that message types sharing a group are written under one group object.
                    MessageTypeTree requestMessageTypeTree = new MessageTypeTree( protocol.hostMessageTypes ) ;

                    writer.WritePropertyName( "requestTypes" );
                    writer.WriteStartArray();

                    WriteMessageTypeTree( writer, requestMessageTypeTree );

                    writer.WriteEndArray();
                }

                if ( protocol.deviceMessageTypes.Count > 0 )
                {
                    MessageTypeTree responseMessageTypeTree = new MessageTypeTree( protocol.deviceMessageTypes );

                    writer.WritePropertyName( "responseTypes" );
                    writer.WriteStartArray();

                    WriteMessageTypeTree( writer, responseMessageTypeTree );

                    writer.WriteEndArray();
                }

                // Usage patterns are written last; the reader can only resolve their paths after
                // both message type sections are in place.
                if ( protocol.usagePatterns.Count > 0 )
                {
                    writer.WritePropertyName( "usagePatterns" );
                    writer.WriteStartArray();

                    foreach ( UsagePattern usagePattern in protocol.usagePatterns )
                    {
                        WriteUsagePattern( writer, usagePattern );
                    }

                    writer.WriteEndArray();
                }

                writer.WriteEndObject();
            }
        }
    }
}
