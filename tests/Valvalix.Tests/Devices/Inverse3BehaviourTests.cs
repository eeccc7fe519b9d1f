/*
 * Tests the arm behaviour against a simulated Inverse3: streamed state, queries, force and torque
 * commands, a timed force-control loop and settings. It also tests the discovery bus directly on
 * an opened serial port, and the error raised before any device is bound. Bind and Eventually are
 * shared helpers; Eventually is also used by the handle and thread tests.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.HardwareAPI;
using Valvalix.HardwareAPI.Devices;
using Valvalix.HardwareAPI.Protocol;
using Valvalix.HardwareAPI.Unity;
using Valvalix.Tests.Unity;
using Xunit;

namespace Valvalix.Tests.Devices
{
    public class Inverse3BehaviourTests : SceneTest
    {
        /// <summary>
        /// Sets the private address and persistent rate while the object is inactive, so the
        /// behaviour starts with them on activation.
        /// </summary>
        static T Bind<T>(string address, float rate) where T : DeviceBehaviour
        {
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            var behaviour = gameObject.AddComponent<T>();
            Inspector.Set(behaviour, "m_AddressFingerprint", address);
            Inspector.Set(behaviour, "m_PersistentRate", rate);
            gameObject.SetActive(true);
            return behaviour;
        }

        /// <summary>
        /// Polls every 10 ms on the calling thread without running frames, and fails the test after
        /// the timeout, 5 s by default.
        /// </summary>
        internal static void Eventually(Func<bool> condition, double seconds = 5)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "The condition was not met in time.");
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void BehaviourFollowsACommandsAndQueriesTheDevice()
        {
            using var port = new SimulatedPort("inverse3", 1234);
            var arm = Bind<Inverse3Behaviour>(port.address, 50);
            arm.WaitReady();

            Assert.Equal(1234, arm.deviceInfo.Value.id);
            Eventually(() => arm.cursorPosition != Vector3.zero && arm.joints.Any(j => j.angle != 0));
            var first = arm.cursorPosition;
            Eventually(() => arm.cursorPosition != first);
            Assert.NotEqual(Vector3.zero, arm.cursorVelocity);
            Assert.True(arm.isPowered);
            Assert.InRange(arm.temperature, 20, 60);
            Assert.NotEqual(Quaternion.identity, arm.orientation);

            // Idle motor currents sit between 0.05 and 0.3. A torque of 2 on the first joint lifts
            // the first current above 0.7, and a force of 20 along z lifts the second above 0.5.
            Assert.All(arm.QueryMotorCurrents(), current => Assert.InRange(current, 0.05f, 0.3f));
            arm.SetJointTorques(2, 0, 0);
            Eventually(() => arm.QueryMotorCurrents().First() > 0.7f);
            arm.SetCursorForce(new Vector3(0, 0, 20));
            Eventually(() => arm.QueryMotorCurrents().Skip(1).First() > 0.5f);

            int calls = 0;
            // At the bound rate of 50, 2.2 s gives about 110 callbacks. The window of 70 to 115
            // calls and the measured 35 to 52 Hz leave room for start-up and timing jitter.
            arm.BeginCursorForceControl((in (float x, float y, float z) p, in (float x, float y, float z) v) => { calls++; return (0f, 0f, 0f); });
            System.Threading.Thread.Sleep(2200);
            Assert.InRange(calls, 70, 115);
            Assert.InRange(((IFrameRateProvider)arm).actualFrequency, 35, 52);

            Assert.InRange(arm.QueryTemperature(), 20, 60);
            // Each setter returns the setting now in effect, and the getters read it back.
            Assert.Equal(Handedness.Left, arm.SetHandedness(Handedness.Left));
            Assert.Equal(Handedness.Left, arm.GetHandedness());
            Assert.Equal(0.5f, arm.SetGravityCompensation(new Inverse3.GravityCompensation { enabled = true, gravityScaleFactor = 0.5f }).gravityScaleFactor);
            Assert.False(arm.SetTorqueScaling(new Inverse3.TorqueScaling { enabled = false }).enabled);
            Assert.False(arm.GetTorqueScaling().enabled);
            arm.CalibrateOrientation();
            var calibrated = arm.QueryOrientation();
            // |w| near 1 means the calibrated orientation is near identity.
            Assert.True(Math.Abs(calibrated.w) > 0.999f);
        }

        [Fact]
        public void DiscoveryBusReadsAnArmsExtendedIdAndFirmware()
        {
            using var port = new SimulatedPort("inverse3", 1236);
            using var serialPort = new Valvalix.IO.Ports.SerialPort(port.address);
            serialPort.Open();
            // The bus is built on the raw stream of the opened port, bypassing the behaviour.
            using var bus = new Valvalix.HardwareAPI.Runtime.Generated.DiscoveryMessageBus(serialPort.BaseStream);

            Assert.NotEqual(Guid.Empty, bus.SendDeviceIdExtRequest().deviceId);
            Assert.NotEqual(Guid.Empty, bus.SendFirmwareVersionExtRequest().firmwareVersionId);
        }

        [Fact]
        public void CommandsBeforeTheDeviceIsReadyReportNotInitialized()
        {
            // A null address means no device is ever bound.
            var arm = Bind<Inverse3Behaviour>(null, 100);

            var exception = Assert.Throws<Exception>(() => arm.SetCursorForce(Vector3.one));

            Assert.Contains("not been initialized", exception.Message);
            // The failed command leaves the cursor position at zero.
            Assert.Equal(Vector3.zero, arm.cursorPosition);
        }
    }
}
