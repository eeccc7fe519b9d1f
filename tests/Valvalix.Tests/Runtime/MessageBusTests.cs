/*
 * Drives the discovery, Inverse3 and handle message buses over an AnsweringStream. As used here,
 * that stream passes each request the bus writes to a callback and plays back the callback's bytes
 * as the reply, with null meaning no reply. It also collects everything written in `written`, and
 * its Send pushes bytes the bus never asked for. Expected frames are spelled out with Bytes and
 * Floats as a header byte followed by little-endian fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Valvalix.HardwareAPI.Runtime.Generated;
using Xunit;

namespace Valvalix.Tests.Runtime
{
    public class MessageBusTests
    {
        /// <summary>
        /// A fixed GUID; it is only compared after its 16 bytes have gone through the reply and
        /// back out of the bus.
        /// </summary>
        static readonly Guid s_Guid = new Guid("00112233-4455-6677-8899-aabbccddeeff");

        /// <summary>
        /// Writes the values in order through a BinaryWriter, which writes numbers little-endian
        /// and a byte[] raw with no length prefix; e.g. Bytes((byte)0x0B, (ushort)0x1234) gives 0B
        /// 34 12. Any other type throws and names itself, so an int literal left uncast fails at
        /// once rather than writing the wrong width.
        /// </summary>
        static byte[] Bytes(params object[] values)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (var value in values)
            {
                switch (value)
                {
                    case byte b: writer.Write(b); break;
                    case ushort u: writer.Write(u); break;
                    case float f: writer.Write(f); break;
                    case Guid g: writer.Write(g.ToByteArray()); break;
                    case byte[] a: writer.Write(a); break;
                    default: throw new ArgumentException(value.GetType().Name);
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Each float is boxed so Bytes takes its float case, four bytes apiece.
        /// </summary>
        static byte[] Floats(params float[] values) => Bytes(values.Cast<object>().ToArray());

        [Fact]
        public void DiscoveryWakeupIdentifiesAnInverse3()
        {
            // Only the single byte 0x0A gets an answer, so the test passes only if the bus sends
            // exactly that wake-up request.
            using var stream = new AnsweringStream(request => request.SequenceEqual(new byte[] { 0x0A })
                ? Bytes((byte)0x0B, (ushort)0x1234, (byte)4, (byte)6, (byte)7, s_Guid) : null);
            using var bus = new DiscoveryMessageBus(stream);

            var (code, deviceInfo, handleInfo) = bus.SendDeviceWakeupRequest();

            Assert.Equal(HeaderCode.DEVICE_ID, code);
            Assert.Null(handleInfo);
            Assert.Equal(0x1234, deviceInfo.Value.deviceId);
            Assert.Equal(4, deviceInfo.Value.deviceModelNumber);
            Assert.Equal(6, deviceInfo.Value.deviceHardwareVersion);
            Assert.Equal(7, deviceInfo.Value.deviceFirmwareVersion);
            Assert.Equal(s_Guid, deviceInfo.Value.deviceIdExt);
        }

        [Fact]
        public void DiscoveryWakeupIdentifiesAHandleDongle()
        {
            // Answers any request with a 0xD0 frame; of its fields only the id 77 and the last
            // byte, firmware 3, are checked.
            using var stream = new AnsweringStream(request => Bytes((byte)0xD0, (byte)0, (ushort)77, (byte)1, (byte)1, (byte)3));
            using var bus = new DiscoveryMessageBus(stream);

            var (code, deviceInfo, handleInfo) = bus.SendDeviceWakeupRequest();

            Assert.Equal(HeaderCode.HANDLE_ID, code);
            Assert.Null(deviceInfo);
            Assert.Equal(77, handleInfo.Value.deviceId);
            Assert.Equal(3, handleInfo.Value.deviceFirmwareVersion);
        }

        [Fact]
        public void DiscoveryWakeupTimesOutOrIsCancelledOrFailsWithoutAnAnswer()
        {
            // Without a token, the silent stream ends in a TimeoutException; a token that is
            // already cancelled gives OperationCanceledException instead.
            using var silent = new AnsweringStream(request => null);
            using var bus = new DiscoveryMessageBus(silent);
            Assert.Throws<TimeoutException>(() => bus.SendDeviceWakeupRequest());
            Assert.Throws<OperationCanceledException>(() => bus.SendDeviceWakeupRequest(new CancellationToken(true)));

            var closing = new AnsweringStream(request => null);
            using var closed = new DiscoveryMessageBus(closing);
            // Disposing the stream under a live bus makes the next request fail with IOException
            // rather than wait for a timeout.
            closing.Dispose();
            Assert.Throws<IOException>(() => closed.SendDeviceWakeupRequest());
        }

        [Fact]
        public void Inverse3BusExchangesForceAndTorqueRequests()
        {
            // Replies by request header: 0x2A gets 0x2B and six floats, 0x1A gets 0x1B and six
            // floats, and any other header gets a 0x1B frame that is one float short.
            using var stream = new AnsweringStream(request => request[0] switch
            {
                0x2A => Bytes((byte)0x2B).Concat(Floats(1, 2, 3, 4, 5, 6)).ToArray(),
                0x1A => Bytes((byte)0x1B).Concat(Floats(10, 20, 30, 0.1f, 0.2f, 0.3f)).ToArray(),
                _ => Bytes((byte)0x1B).Concat(Floats(1, 2, 3, 4, 5)).ToArray(),
            });
            var bus = new Inverse3MessageBus(stream);

            var state = bus.EndEffectorForceRequest(new EndEffectorForceRequest { forceX = 0.5f, forceY = -1, forceZ = 2 });
            // Header 0x2A, then X, Y, Z as floats: 13 bytes.
            Assert.Equal(Bytes((byte)0x2A).Concat(Floats(0.5f, -1, 2)), stream.written.ToArray());
            Assert.Equal((1f, 2f, 3f, 4f, 5f, 6f), (state.positionX, state.positionY, state.positionZ, state.velocityX, state.velocityY, state.velocityZ));

            var joints = bus.JointTorquesRequest(new JointTorquesRequest { motor1Torque = 1 });
            Assert.Equal((10f, 20f, 30f, 0.1f, 0.2f, 0.3f), (joints.encoder1Angle, joints.encoder2Angle, joints.encoder3Angle, joints.encoder1Velocity, joints.encoder2Velocity, joints.encoder3Velocity));

            // The joint-angles request falls to the last branch, gets the short 0x1B frame and is
            // refused.
            Assert.Throws<InvalidDataException>(() => bus.JointAnglesRequest(new JointAnglesRequest()));
        }

        [Fact]
        public void Inverse3BusRejectsAReplyUnderAnotherHeader()
        {
            // The frame has full length but carries 0x1B where the force request expects 0x2B, so
            // the bus must check the header and not only the length.
            using var stream = new AnsweringStream(request => Bytes((byte)0x1B).Concat(Floats(1, 2, 3, 4, 5, 6)).ToArray());
            var bus = new Inverse3MessageBus(stream);

            Assert.Throws<InvalidDataException>(() => bus.EndEffectorForceRequest(new EndEffectorForceRequest()));
        }

        [Fact]
        public void HandleBusReceivesStatusAndWritesState()
        {
            using var stream = new AnsweringStream(request => null);
            using var bus = new HandleMessageBus(stream);
            var status = bus.ReceiveHandleStatusMessageAsync();
            // The dongle sends its status unasked, again and again.
            do
            {
                // Frame: 0xDA, id 77, error flag 1, hall level 200, orientation x, y, z, w, then a
                // length byte 2 and the bytes 9, 8. Wait(20) polls the task between sends.
                stream.Send(Bytes((byte)0xDA, (ushort)77, (byte)1, (byte)200).Concat(Floats(0, 0, 0.6f, 0.8f)).Concat(Bytes((byte)2, new byte[] { 9, 8 })).ToArray());
            } while (!status.Wait(20));

            var message = status.Result;
            Assert.Equal((77, 1, 200), (message.deviceId, message.errorFlag, message.hallEffectSensorLevel));
            Assert.Equal((0f, 0f, 0.6f, 0.8f), (message.orientationX, message.orientationY, message.orientationZ, message.orientationW));
            Assert.Equal(new byte[] { 9, 8 }, message.userData);

            bus.SendHandleStateMessage(new HandleStateMessage { deviceId = 77, userData = new byte[] { 1, 2, 3 } });
            // 0xDB, id 77, a length byte 3, then the three bytes: 7 in all.
            Assert.Equal(Bytes((byte)0xDB, (ushort)77, (byte)3, new byte[] { 1, 2, 3 }), stream.written.ToArray());

            // More user data than its one-byte length can tell is refused, and nothing goes out.
            Assert.Throws<ArgumentException>(() => bus.SendHandleStateMessage(new HandleStateMessage { deviceId = 77, userData = new byte[300] }));
            Assert.Equal(7, stream.written.Length);
        }
    }
}
