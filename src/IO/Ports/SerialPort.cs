using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Valvalix.IO.Ports
{
    /// <summary>
    /// A serial port, on System.IO.Ports.
    /// </summary>
    public class SerialPort : IDisposable
    {
        private readonly System.IO.Ports.SerialPort m_Port;

        public Stream BaseStream => m_Port.BaseStream;

        public SerialPort(string portName)
        {
            m_Port = new System.IO.Ports.SerialPort(portName);
        }

        /// <summary>
        /// Opens the port; a port that cannot be opened throws an IOException.
        /// </summary>
        public void Open()
        {
            try
            {
                m_Port.Open();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        public void DiscardInBuffer() => m_Port.DiscardInBuffer();

        public void DiscardOutBuffer() => m_Port.DiscardOutBuffer();

        /// <summary>
        /// Closes the port without flushing it: System.IO.Ports waits for every queued write
        /// before closing an open port, which never ends once the other side has gone.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_Port.IsOpen) m_Port.BaseStream.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
            m_Port.Dispose();
        }

        /// <summary>
        /// The names of the serial ports; on Linux also the USB serial devices /dev/ttyACM* and
        /// /dev/ttyUSB*, which System.IO.Ports misses when they are links to pseudo-terminals.
        /// </summary>
        public static string[] GetPortNames()
        {
            var names = System.IO.Ports.SerialPort.GetPortNames().AsEnumerable();
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && Directory.Exists("/dev"))
            {
                names = names.Concat(Directory.GetFiles("/dev", "ttyACM*")).Concat(Directory.GetFiles("/dev", "ttyUSB*"));
            }
            return names.Distinct().OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }
    }
}
