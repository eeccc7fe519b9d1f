using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.IO.Ports;

namespace Valvalix.HardwareAPI
{
    /// <summary>
    /// A device on a serial port. A background thread opens the port, asks the device for its
    /// information, then runs the control loop at the target frequency; when the link fails it
    /// goes offline and opens the port again a second later, until it is disposed.
    /// </summary>
    public abstract class Device : IDisposable
    {
        public enum Status { Offline, Connecting, Online, Disposing, Disposed }

        sealed class SerialConnection : IConnection
        {
            public string address { get; set; }
            public string addressNamespace => "SerialPort";
        }

        private readonly SerialConnection m_Connection;
        private readonly ControlLoop m_Loop;
        private readonly Thread m_Thread;
        private readonly ManualResetEventSlim m_Ready = new ManualResetEventSlim(false);
        private readonly CancellationTokenSource m_Cancellation = new CancellationTokenSource();
        private volatile SerialPort m_Port;
        private volatile Status m_Status = Status.Offline;

        public Status status => m_Status;
        public IConnection connection => m_Connection;
        public ILoop controlLoop => m_Loop;
        public DeviceInfo? deviceInfo { get; protected set; }
        public ExtendedDeviceInfo? extendedDeviceInfo { get; protected set; }

        protected CancellationToken disposeToken => m_Cancellation.Token;

        /// <summary>
        /// How long a read may wait for the device, in milliseconds; -1 waits as long as it takes.
        /// </summary>
        protected virtual int readTimeout => -1;

        protected Device(string address, double targetFrequency)
        {
            m_Connection = new SerialConnection { address = address };
            m_Loop = new ControlLoop(targetFrequency);
            m_Thread = new Thread(Run) { IsBackground = true, Name = $"{GetType().Name} {address}" };
            m_Thread.Start();
        }

        /// <summary>
        /// Starts talking to the device on the open port: makes the bus and reads the device's information.
        /// </summary>
        protected abstract void Open(Stream stream);

        /// <summary>
        /// One pass of the control loop.
        /// </summary>
        protected abstract void Step();

        /// <summary>
        /// Stops talking to the device; the port is closed after.
        /// </summary>
        protected abstract void Close();

        void Run()
        {
            while (!m_Cancellation.IsCancellationRequested)
            {
                try
                {
                    m_Status = Status.Connecting;
                    using (var port = new SerialPort(m_Connection.address))
                    {
                        m_Port = port;
                        port.Open();
                        port.DiscardInBuffer();
                        port.DiscardOutBuffer();
                        if (port.BaseStream.CanTimeout) port.BaseStream.ReadTimeout = readTimeout;
                        try
                        {
                            Open(port.BaseStream);
                            m_Status = Status.Online;
                            m_Ready.Set();
                            while (!m_Cancellation.IsCancellationRequested)
                            {
                                Step();
                                m_Loop.EndPass(m_Cancellation.Token);
                            }
                        }
                        finally
                        {
                            m_Ready.Reset();
                            Close();
                        }
                    }
                }
                catch (Exception) when (!m_Cancellation.IsCancellationRequested)
                {
                    m_Status = Status.Offline;
                    m_Cancellation.Token.WaitHandle.WaitOne(1000);
                }
                catch (Exception) when (m_Cancellation.IsCancellationRequested)
                {
                    // Disposing closes the port under a blocked read.
                }
            }
        }

        /// <summary>
        /// Blocks until the device is online; throws when it is disposed first.
        /// </summary>
        public void WaitReady()
        {
            WaitHandle.WaitAny(new[] { m_Ready.WaitHandle, m_Cancellation.Token.WaitHandle });
            if (!m_Ready.IsSet) throw new ObjectDisposedException(GetType().Name);
        }

        public Task WaitReadyAsync() => Task.Run(WaitReady);

        public void Dispose()
        {
            if (m_Status == Status.Disposed || m_Status == Status.Disposing) return;
            m_Status = Status.Disposing;
            m_Cancellation.Cancel();
            m_Port?.Dispose();
            if (Thread.CurrentThread != m_Thread) m_Thread.Join(2000);
            m_Status = Status.Disposed;
        }
    }

    /// <summary>
    /// A device spoken to through a message bus of type <typeparamref name="TMessageBus"/>.
    /// </summary>
    public abstract class Device<TMessageBus> : Device where TMessageBus : class, IMessageBus
    {
        public TMessageBus messageBus { get; protected set; }

        protected Device(string address, double targetFrequency) : base(address, targetFrequency) { }

        protected override void Close()
        {
            messageBus?.Dispose();
        }
    }
}
