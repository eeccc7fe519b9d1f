using System;
using System.Diagnostics;
using System.IO;

namespace Valvalix.Tests.Devices
{
    /// <summary>
    /// A serial port with the device simulator on it: socat makes a pseudo-terminal, links it at
    /// <see cref="address"/> and runs the simulator as the device on its other side.
    /// </summary>
    sealed class SimulatedPort : IDisposable
    {
        readonly Process m_Socat;

        public string address { get; }

        public SimulatedPort(string mode, int id = 1000)
        {
            var folder = Path.Combine(Path.GetTempPath(), "valvalix-tests");
            Directory.CreateDirectory(folder);
            address = Path.Combine(folder, $"tty{mode}{Guid.NewGuid():N}");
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
        }
    }
}
