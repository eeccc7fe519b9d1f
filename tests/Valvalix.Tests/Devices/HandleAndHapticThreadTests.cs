/*
 * Exercises the handle and haptic thread components on their own, without the dashboard, against
 * simulated ports. Values updated by device threads are polled with Eventually from
 * Inverse3BehaviourTests. Each component is configured while its object is inactive and then
 * activated, so it starts with its address already set.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.HardwareAPI.Unity;
using Valvalix.HardwareAPI.Unity.Samples.SimpleForceFeedbackLoop;
using Valvalix.HardwareAPI.Unity.Samples.SynchronizedForceFeedbackLoop;
using Valvalix.Tests.Unity;
using Xunit;
using static Valvalix.Tests.Devices.Inverse3BehaviourTests;

namespace Valvalix.Tests.Devices
{
    public class HandleAndHapticThreadTests : SceneTest
    {
        [Fact]
        public void HandleBehaviourFollowsTheStatusMessagesAndCalibrates()
        {
            using var port = new SimulatedPort("handle", 77);
            var gameObject = new GameObject("Handle");
            gameObject.SetActive(false);
            var handle = gameObject.AddComponent<HandleBehaviour>();
            // The private address field is set before activation so that the handle connects to
            // this port.
            Inspector.Set(handle, "m_AddressFingerprint", port.address);
            gameObject.SetActive(true);
            handle.WaitReady();

            Assert.Equal(77, handle.deviceInfo.Value.id);
            Eventually(() => handle.orientation != Quaternion.identity);
            var first = handle.orientation;
            Eventually(() => handle.orientation != first);
            Eventually(() => handle.isAttached);
            // The simulated handle reports one byte of user data, 0.
            Assert.Equal(new byte[] { 0 }, handle.userData.ToArray());

            handle.CalibrateOrientation();

            // After calibration the orientation is near identity; |w| is used because q and -q are
            // the same rotation.
            Eventually(() => Math.Abs(handle.orientation.w) > 0.999f);

            // Without a callback, the frames that wait for the calibration run on.
            handle.CalibrateOrientationAsync();
            // Fifty frames 10 ms apart give about half a second in which frames must keep running
            // after a calibration with no callback.
            for (int i = 0; i < 50; ++i, System.Threading.Thread.Sleep(10)) Frames();
        }

        [Fact]
        public void HapticThreadRunsPausesAndResumes()
        {
            using var port = new SimulatedPort("inverse3");
            var gameObject = new GameObject("Controller");
            var thread = gameObject.AddComponent<HapticThread>();
            thread.deviceAddress = port.address;
            int calls = 0;

            // The callback counts its calls and returns zero force; Run must report Running at
            // once.
            thread.Run((in Vector3 p) => { calls++; return Vector3.zero; });

            Assert.Equal(HapticThread.SimulationStatus.Running, thread.simulationStatus);
            Eventually(() => calls > 10 && thread.position != Vector3.zero && thread[1].angle != 0);
            var angle = thread[1].angle;
            Eventually(() => thread[1].angle != angle);

            thread.Pause();
            // Pause and Resume are each called twice. Repeating a call keeps the state, and no
            // callback runs during the 200 ms spent paused.
            thread.Pause();
            Assert.Equal(HapticThread.SimulationStatus.Paused, thread.simulationStatus);
            var paused = calls;
            System.Threading.Thread.Sleep(200);
            Assert.Equal(paused, calls);

            thread.Resume();
            thread.Resume();
            Assert.Equal(HapticThread.SimulationStatus.Running, thread.simulationStatus);
            Eventually(() => calls > paused + 10);
        }

        [Fact]
        public void SamplesStartTheirLoopsWhenTheSceneStarts()
        {
            using var port = new SimulatedPort("inverse3");
            using var port2 = new SimulatedPort("inverse3");
            var addresses = new[] { port.address, port2.address };
            // Each sample is added to its own inactive object and paired by index with its own
            // port, then activated.
            var threads = new[] { typeof(SimpleForceFeedbackLoop), typeof(SynchronizedForceFeedbackLoop) }.Select((sample, i) =>
            {
                var gameObject = new GameObject(sample.Name);
                gameObject.SetActive(false);
                gameObject.AddComponent(sample);
                var thread = gameObject.GetComponent<HapticThread>();
                thread.deviceAddress = addresses[i];
                gameObject.SetActive(true);
                return thread;
            }).ToArray();

            // Two frames let the samples start their loops, after which every thread must be
            // running and reporting positions.
            Frames(2);

            Assert.All(threads, t => Assert.Equal(HapticThread.SimulationStatus.Running, t.simulationStatus));
            Eventually(() => threads.All(t => t.position != Vector3.zero));
        }
    }
}
