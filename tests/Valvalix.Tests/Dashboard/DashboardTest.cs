/*
 * Gives the dashboard tests a fixed name-lookup address, a per-test reset of a static UI count,
 * and helpers that advance the scene frame by frame until a condition holds or a time has passed,
 * or that read the rendered screen as lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.DeviceDashboard;
using Valvalix.Examples.DeviceDashboard;
using Valvalix.Tests.Devices;
using Valvalix.Tests.Unity;

namespace Valvalix.Tests.Dashboard
{
    /// <summary>
    /// A test through the Device Dashboard's scene as the start builds it, with simulated devices
    /// linked among the machine's serial ports.
    /// </summary>
    public abstract class DashboardTest : SceneTest
    {
        /// <summary>
        /// Set once, before any scene is built, so every dashboard these tests start looks names up
        /// at localhost port 13371.
        /// </summary>
        static DashboardTest()
        {
            // No device-name server unless a test starts one here.
            Environment.SetEnvironmentVariable("VALVALIX_DEVICE_NAME_HOST", "http://localhost:13371/api");
        }

        protected DashboardTest()
        {
            // The count is static, so without this reset a value left by the previous test would
            // carry into the next.
            Valvalix.DeviceDashboard.UI.ControllerListUI.deviceCount = 0;
        }

        protected static DashboardScene Start() => DashboardScene.Build();

        /// <summary>Runs frames until the condition holds.</summary>
        protected static void RunUntil(Func<bool> condition, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // On timeout, the exception carries the screen text and the first line of each of
                // the last eight log messages. With 12 messages, Skip(4) keeps the last 8; with 3,
                // Skip(0) keeps all of them.
                if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("The dashboard did not get there in time.\n" + Player.ScreenText() + "\n" + string.Join("\n", UnityEngine.Debug.messages.Skip(Math.Max(0, UnityEngine.Debug.messages.Count - 8)).Select(m => m.message.Split((char)10)[0])));
                Player.Frame();
                // The 5 ms pause between frames gives threads outside the frame loop time to run.
                System.Threading.Thread.Sleep(5);
            }
        }

        protected static void RunFor(double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Player.Frame();
                System.Threading.Thread.Sleep(5);
            }
        }

        protected static SerialPortStatus Status(DashboardScene scene, SimulatedPort port) => scene.serialPortProvider.Query(port.address).status;

        protected static string[] Screen() => Player.ScreenText().Split(Environment.NewLine);
    }
}
