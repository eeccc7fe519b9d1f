using System;
using System.Diagnostics;
using System.IO;

namespace Valvalix.Tests.Devices
{
    /// <summary>
    /// A serial port with the device simulator on it: socat makes a pseudo-terminal, links it at
    /// <see cref="address"/> and runs the simulator as the device on its other side.
    /// </summary>
    public sealed class SimulatedPort : IDisposable
    {
        readonly Process m_Socat;

        public string address { get; }

        string m_Target;

        /// <summary>
        /// The port is linked at <paramref name="link"/>, or under the temp folder; a link such as
        /// /dev/ttyACM90 is listed among the machine's serial ports.
        /// </summary>
        public SimulatedPort(string mode, int id = 1000, string link = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "valvalix-tests");
            Directory.CreateDirectory(folder);
            address = link ?? Path.Combine(folder, $"tty{mode}{Guid.NewGuid():N}");
            File.Delete(address);
            var simulator = Path.Combine(AppContext.BaseDirectory, "DeviceSimulator.dll");
            m_Socat = Process.Start(new ProcessStartInfo("socat", $"PTY,link={address},raw,echo=0 \"EXEC:dotnet {simulator} {mode} {id}\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // The simulator says "ready" once it listens; socat passes its error stream on.
            var ready = m_Socat.StandardError.ReadLineAsync();
            if (!ready.Wait(TimeSpan.FromSeconds(20)) || ready.Result != "ready" || !File.Exists(address))
            {
                throw new TimeoutException($"The simulated {mode} did not start: {ready.Result}");
            }
        }

        /// <summary>The port vanishes, as when its cable is pulled, and comes back.</summary>
        public void Unplug()
        {
            m_Target = new FileInfo(address).LinkTarget;
            File.Delete(address);
        }

        public void Plug() => File.CreateSymbolicLink(address, m_Target);

        /// <summary>The device stops, or goes on, answering.</summary>
        public void Freeze(bool frozen) => Process.Start("kill", $"-{(frozen ? "STOP" : "CONT")} {m_Socat.Id}").WaitForExit();

        public void Dispose()
        {
            try
            {
                m_Socat.Kill(true);
                m_Socat.WaitForExit(2000);
            }
            catch (InvalidOperationException)
            {
            }
            // Killed, socat leaves its link behind.
            File.Delete(address);
        }
    }
}
