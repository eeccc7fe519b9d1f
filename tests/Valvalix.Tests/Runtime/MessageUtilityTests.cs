/*
 * Checks that MessageUtility's tables hold the right reader or writer under each header byte and
 * that each one matches an independent encoding byte for byte. Fill gives a message struct a
 * distinct value in every field, and Encode writes the bytes expected for it. Each reader is fed
 * those bytes and what it read is encoded again; each writer's output is compared with Encode
 * directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Valvalix.HardwareAPI.Protocol;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Runtime.Generated;
using Xunit;

namespace Valvalix.Tests.Runtime
{
    public class MessageUtilityTests
    {
        /// <summary>
        /// A struct of the message's type with a distinct value in every field.
        /// </summary>
        static object Fill(Type type)
        {
            // CreateInstance boxes a default struct, and SetValue changes that box in place, so
            // the filled fields survive in the returned object.
            var value = Activator.CreateInstance(type);
            // The seed grows by 20 per field and wraps as a byte: fields get 1, 21, 41 and so on,
            // a ushort from seed 21 is 5397 and a float is 21.5.
            byte seed = 1;
            foreach (var field in type.GetFields())
            {
                var t = field.FieldType;
                // Any field type not listed throws, so a message with a new field type fails here
                // until Fill and Encode handle it.
                object v =
                    t == typeof(byte) ? seed :
                    t == typeof(ushort) ? (ushort)(seed * 257) :
                    t == typeof(bool) ? true :
                    t == typeof(float) ? seed + 0.5f :
                    t == typeof(Guid) ? new Guid(Enumerable.Range(seed, 16).Select(i => (byte)i).ToArray()) :
                    t == typeof(Handedness) ? Handedness.Right :
                    t == typeof(byte[]) ? new byte[] { seed, (byte)(seed + 1) } :
                    throw new NotSupportedException(t.Name);
                field.SetValue(value, v);
                seed += 20;
            }
            return value;
        }

        /// <summary>
        /// The wire form of a message: its fields in order, little-endian; a byte array after its
        /// length byte; the extension responses after one leading byte.
        /// </summary>
        static byte[] Encode(object value)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            if (value.GetType().Name.EndsWith("ExtResponse"))
            {
                writer.Write((byte)0);
            }
            // Fields are written in the order GetFields returns them, which has to be the order on
            // the wire.
            foreach (var field in value.GetType().GetFields())
            {
                switch (field.GetValue(value))
                {
                    case byte b: writer.Write(b); break;
                    case ushort u: writer.Write(u); break;
                    case bool b: writer.Write(b); break;
                    case float f: writer.Write(f); break;
                    case Guid g: writer.Write(g.ToByteArray()); break;
                    case Handedness h: writer.Write((byte)h); break;
                    // For example, {21, 22} is written as 02 15 16.
                    case byte[] a: writer.Write((byte)a.Length); writer.Write(a); break;
                }
            }
            return stream.ToArray();
        }

        static Type DataType(object readerOrWriter) => readerOrWriter.GetType().GetProperty("data").PropertyType;

        [Fact]
        public void TablesHoldEachMessageAndEncodeItByteExact()
        {
            var readers = MessageUtility.InitializeMessageReaderTable();
            var writers = MessageUtility.InitializeMessageWriterTable();

            Assert.IsType<DeviceInfoResponseReader>(readers[(byte)HeaderCode.DEVICE_ID]);
            Assert.IsType<HandleStatusMessageReader>(readers[(byte)HeaderCode.HANDLE_STATUS]);
            Assert.IsType<BufferedHandleStatusMessageReader>(MessageUtility.InitializeMessageReaderTable(true)[(byte)HeaderCode.HANDLE_STATUS]);
            Assert.IsType<EndEffectorForceRequestWriter>(writers[(byte)HeaderCode.END_EFFECTOR_FORCE]);
            // Null slots are header bytes with no reader or writer.
            Assert.Equal(16, readers.Count(r => r != null));
            Assert.Equal(9, writers.Count(w => w != null));

            foreach (var reader in readers.Where(r => r != null))
            {
                var expected = Fill(DataType(reader));
                var bytes = Encode(expected);
                var stream = new MemoryStream(bytes);
                reader.Read(new BinaryReader(stream));
                // A position at the end shows the reader took exactly the message's bytes, no
                // fewer and no more.
                Assert.Equal(bytes.Length, stream.Position);
                // Encoding what was read compares every field, array contents included, which
                // struct equality would not do for a byte[].
                Assert.Equal(bytes, Encode(reader.GetType().GetProperty("data").GetValue(reader)));
            }

            foreach (var writer in writers.Where(w => w != null))
            {
                var data = Fill(DataType(writer));
                writer.GetType().GetProperty("data").SetValue(writer, data);
                var stream = new MemoryStream();
                writer.Write(new BinaryWriter(stream));
                Assert.Equal(Encode(data), stream.ToArray());
            }
        }
    }
}
