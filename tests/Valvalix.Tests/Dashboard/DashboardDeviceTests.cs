/*
 * Runs the whole dashboard scene against simulated serial devices and checks four things: how the
 * port provider classifies each address, where controller names come from (a local name server or
 * its on-disk cache), how controllers and wireless tools react when ports vanish, freeze and
 * return, and that calibrations persist. Each test creates its ports and links first, builds the
 * scene with Start, and advances it only through RunUntil or RunFor, so all waiting happens frame
 * by frame. Symbolic links under /dev act as failing ports and are removed in finally blocks, so a
 * failed test leaves none behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.DeviceDashboard;
using Valvalix.HardwareAPI.Unity;
using Valvalix.Tests.Devices;
using Xunit;

namespace Valvalix.Tests.Dashboard
{
    public class DashboardDeviceTests : DashboardTest
    {
        [Fact]
        public void PortsAreAcceptedRejectedExceptedAndDelisted()
        {
            // The arm and the handle are expected to be accepted and the unsupported kind
            // rejected; the fourth port, given no address, serves only as a link target later.
            using var arm = new SimulatedPort("inverse3", 1024, "/dev/ttyACM90");
            using var dongle = new SimulatedPort("handle", 77, "/dev/ttyACM91");
            using var other = new SimulatedPort("unsupported", 500, "/dev/ttyACM92");
            using var late = new SimulatedPort("inverse3", 1025);
            // A link to a path that does not exist gives a port that fails to open. It is deleted
            // first because a link left from an earlier run would make CreateSymbolicLink throw.
            File.Delete("/dev/ttyUSB90");
            File.CreateSymbolicLink("/dev/ttyUSB90", "/nonexistent/valvalix-port");
            try
            {
                var scene = Start();
                RunUntil(() => Status(scene, arm) == SerialPortStatus.Accepted && Status(scene, dongle) == SerialPortStatus.Accepted
                    && Status(scene, other) == SerialPortStatus.Rejected && scene.serialPortProvider.Query("/dev/ttyUSB90").status == SerialPortStatus.Excepted);

                // The port that failed is probed again each second, so it is taken once it opens.
                File.Delete("/dev/ttyUSB90");
                // Pointing the failing link at the late arm's own target turns it into a working
                // arm under the same name.
                File.CreateSymbolicLink("/dev/ttyUSB90", new FileInfo(late.address).LinkTarget);
                RunUntil(() => scene.serialPortProvider.Query("/dev/ttyUSB90").status == SerialPortStatus.Accepted, 5);

                other.Unplug();

                RunUntil(() => Status(scene, other) == SerialPortStatus.Unlisted);
                // The rejected port never had a row, so its vanishing changes nothing.
                Assert.DoesNotContain(UnityEngine.Debug.messages, m => m.type == LogType.Exception);

                // A failing port that vanishes is probed no more.
                File.Delete("/dev/ttyUSB90");
                RunUntil(() => scene.serialPortProvider.Query("/dev/ttyUSB90").status == SerialPortStatus.Unlisted);
                // Recreating the broken link brings the address back as failing, so the final
                // removal happens while it is being retried.
                File.CreateSymbolicLink("/dev/ttyUSB90", "/nonexistent/valvalix-port");
                RunUntil(() => scene.serialPortProvider.Query("/dev/ttyUSB90").status == SerialPortStatus.Excepted);
                File.Delete("/dev/ttyUSB90");
                // Three seconds spans several of the once-per-second retries, after which no probe
                // task may remain in the provider's private task list.
                RunFor(3);
                Assert.Empty((System.Collections.Generic.List<System.Threading.Tasks.Task>)Inspector.Get(scene.serialPortProvider, "m_ActiveTasks"));
            }
            finally
            {
                File.Delete("/dev/ttyUSB90");
            }
        }

        [Fact]
        public void ControllerNameComesFromTheServerOrTheCache()
        {
            // The random id keeps the device and its cache file apart from earlier runs. The range
            // keeps the lowercase hex of {id:x4} at exactly four digits; for example, 0x2abc gives
            // the file name 4-2abc.txt, where the leading 4 matches the model number in the
            // server's data.
            int id = new Random().Next(0x2000, 0xF000);
            var cache = Path.Combine(Path.GetTempPath(), "Valvalix", "HardwareAPI", "device-names", $"4-{id:x4}.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            // With the cached name deleted, the name checked below can only come from the server.
            File.Delete(cache);
            var data = Path.Combine(Path.GetTempPath(), "valvalix-tests", "device-names.json");
            File.WriteAllText(data, $"[{{ \"id\": 1, \"device_model_number\": 4, \"device_id_number\": {id}, \"device_name\": \"Test Arm\" }}]");
            using var arm = new SimulatedPort("inverse3", id, "/dev/ttyACM93");
            // The server listens at the address the DashboardTest static constructor gives the
            // dashboard, so the lookup reaches it. Its standard error is redirected so its first
            // line can be read.
            var server = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(AppContext.BaseDirectory, "DeviceNameServer.dll")} http://localhost:13371/ {data}") { RedirectStandardError = true });
            Valvalix.Examples.DeviceDashboard.DashboardScene scene;
            try
            {
                // The server says where it listens once it does, or why it could not.
                var ready = server.StandardError.ReadLineAsync();
                // Waits up to a minute for that first line; after that, ready.Result is complete.
                Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "The device-name server did not start.");
                Assert.StartsWith("Device-name server on", ready.Result);
                scene = Start();
                RunUntil(() => Status(scene, arm) == SerialPortStatus.Accepted);
                Assert.Equal("Test Arm", scene.serialPortProvider.Query(arm.address).info.Value.name);
                // The name fetched from the server is also written to the cache file.
                Assert.Equal("Test Arm", File.ReadAllText(cache));
            }
            finally
            {
                // A failure above leaves no server behind for the next run.
                server.Kill();
                server.WaitForExit();
            }
            // With the server gone, a fresh scene must take the arm's name from the cache alone.
            // The arm with id + 1 has no server record and gets a null name.
            Player.Reset();
            using var unnamed = new SimulatedPort("inverse3", id + 1, "/dev/ttyACM94");
            scene = Start();
            RunUntil(() => Status(scene, arm) == SerialPortStatus.Accepted && Status(scene, unnamed) == SerialPortStatus.Accepted);

            Assert.Equal("Test Arm", scene.serialPortProvider.Query(arm.address).info.Value.name);
            Assert.Null(scene.serialPortProvider.Query(unnamed.address).info.Value.name);
        }

        [Fact]
        public void DashboardGoesOnWhileAControllerNameIsLookedUp()
        {
            using var arm = new SimulatedPort("inverse3", new Random().Next(0x2000, 0xF000), "/dev/ttyACM85");
            // A name server that takes the request and does not answer.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 13371);
            // Nothing ever accepts the connection, so the dashboard's request stays open for as
            // long as the listener runs.
            listener.Start();
            try
            {
                var scene = Start();
                // Pending turns true once the dashboard has connected, that is, once the lookup
                // has begun.
                RunUntil(() => listener.Pending());
                var clock = Stopwatch.StartNew();
                // A frame taken while the lookup hangs must return within five seconds, and the
                // arm must still be Awaiting rather than accepted.
                Player.Frame();
                Assert.InRange(clock.Elapsed.TotalSeconds, 0, 5);
                Assert.Equal(SerialPortStatus.Awaiting, Status(scene, arm));
                // After the listener stops, the lookup can no longer wait on it, and the arm must
                // go on to Accepted.
                listener.Stop();
                RunUntil(() => Status(scene, arm) == SerialPortStatus.Accepted);
            }
            finally
            {
                // Stopping again in finally covers a failure that happens before the first Stop.
                listener.Stop();
            }
        }

        [Fact]
        public void ControllerRunsPausesWhenItsPortVanishesAndResumes()
        {
            using var arm = new SimulatedPort("inverse3", 1030, "/dev/ttyACM95");
            var scene = Start();
            HapticThread thread = null;
            // The wait needs the thread found by address, running and reporting a non-zero
            // position, so the arm is known to be moving before it is unplugged.
            RunUntil(() => scene.controllerManager.TryGetDevice(arm.address, out thread) && thread.simulationStatus == HapticThread.SimulationStatus.Running && thread.position != Vector3.zero);

            arm.Unplug();
            RunUntil(() => thread.simulationStatus == HapticThread.SimulationStatus.Paused);
            // The unplugged controller stays listed, but its row is greyed.
            Assert.Contains(Screen(), line => line.StartsWith("(greyed) /dev/ttyACM95 Inverse3"));

            arm.Plug();
            // The position is taken after replugging, so the next wait proves that new positions
            // arrive, not the one kept from before.
            var position = thread.position;
            RunUntil(() => thread.simulationStatus == HapticThread.SimulationStatus.Running && thread.position != position && thread.position != Vector3.zero);
        }

        [Fact]
        public void WirelessToolFollowsTheHandleSendsUserDataReconnectsAndKeepsItsCalibration()
        {
            using var dongle = new SimulatedPort("handle", 79, "/dev/ttyACM96");
            var scene = Start();
            WirelessTool tool = null;
            // A rate above 30 shows the tool is streaming steadily before its state is checked.
            RunUntil(() => scene.wirelessToolManager.TryGetDevice(dongle.address, out tool) && tool.actualFrequency > 30);
            Assert.True(tool.isAttached);
            Assert.NotEqual(Quaternion.identity, tool.quaternion);

            tool.SetUserData(new byte[] { 5, 6 });
            RunUntil(() => tool.userDataLength == 2 && tool[0] == 5);

            // Freezing the dongle stops its answers until the tool records an exception. After
            // thawing, more than ten further receives show the tool has reconnected by itself.
            dongle.Freeze(true);
            RunUntil(() => tool.exception != null);
            dongle.Freeze(false);
            var count = (int)Inspector.Get(tool, "m_ReceiveCount");
            RunUntil(() => (int)Inspector.Get(tool, "m_ReceiveCount") > count + 10);

            // RunFor(0.2) gives the calibration frames in which to apply; the offset must then
            // differ from identity.
            tool.CalibrateOrientation();
            RunFor(0.2);
            var offset = (Quaternion)Inspector.Get(tool, "m_OrientationOffset");
            Assert.NotEqual(Quaternion.identity, offset);
            // Resetting the player and reloading PlayerPrefs acts as a restart, so an equal offset
            // after Start shows the calibration was saved and restored for this address.
            Player.Reset();
            PlayerPrefs.Reload();
            scene = Start();
            RunUntil(() => scene.wirelessToolManager.TryGetDevice(dongle.address, out tool));
            Assert.Equal(offset, (Quaternion)Inspector.Get(tool, "m_OrientationOffset"));
        }
    }
}
