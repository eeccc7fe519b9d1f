namespace Valvalix.HardwareAPI.Runtime.Generated
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Valvalix.HardwareAPI.Runtime;

    /// <summary>
    /// Receives discovery replies on the base bus's receive path and hands each decoded payload to
    /// the matching event, so a blocking request waits on a field that a handler fills.
    /// </summary>
    public class DiscoveryMessageBus : AsyncMessageBus
    {
        private DeviceInfoResponseReader m_DeviceInfoResponseReader = null;
        private DeviceIdExtResponseReader m_DeviceIdExtResponseReader = null;
        private FirmwareVersionExtResponseReader m_FirmwareVersionExtResponseReader = null;
        private HandleInfoResponseReader m_HandleInfoResponseReader = null;
        private HandleStatusMessageReader m_HandleStatusMessageReader = null;
        /// <summary>
        /// These locks guard the payload fields below, because a handler fills them on the receive
        /// side while the requesting thread polls them.
        /// </summary>
        private object m_DeviceIdExtResponsePayloadMutex = null;
        private object m_FirmwareVersionExtResponsePayloadMutex = null;
        private DeviceIdExtResponse? m_DeviceIdExtResponsePayload = null;
        private FirmwareVersionExtResponse? m_FirmwareVersionExtResponsePayload = null;
        /// <summary>
        /// Shared by every wakeup call, so two wakeups in flight at once would reset and fill the
        /// same object.
        /// </summary>
        private DeviceWakeupResponse m_DeviceWakeupResponse = null;

        /// <summary>
        /// Discovery message bus.
        /// </summary>
        /// <param name="stream">Bidirectional data stream</param>
        /// <param name="millisecondsTimeoutPerWrite">Milliseconds timeout interval per attempted write</param>
        public DiscoveryMessageBus(Stream stream, int millisecondsTimeoutPerWrite = 100)
            : base(stream, 1024, millisecondsTimeoutPerWrite)
        { }

        /// <summary>
        /// Callback for when this message bus receives a `DeviceInfoResponse` message.
        /// </summary>
        public event Action<DeviceInfoResponse>? onReceiveDeviceInfoResponse;
        
        /// <summary>
        /// Callback for when this message bus receives a `DeviceIdExtResponse` message.
        /// </summary>
        public event Action<DeviceIdExtResponse>? onReceiveDeviceIdExtResponse;
        
        /// <summary>
        /// Callback for when this message bus receives a `FirmwareVersionExtResponse` message.
        /// </summary>
        public event Action<FirmwareVersionExtResponse>? onReceiveFirmwareVersionExtResponse;
        
        /// <summary>
        /// Callback for when this message bus receives a `HandleInfoResponse` message.
        /// </summary>
        public event Action<HandleInfoResponse>? onReceiveHandleInfoResponse;
        
        /// <inheritdoc />
        protected override void InitializeMessageReaders()
        {
            m_DeviceInfoResponseReader = new DeviceInfoResponseReader();
            m_DeviceIdExtResponseReader = new DeviceIdExtResponseReader();
            m_FirmwareVersionExtResponseReader = new FirmwareVersionExtResponseReader();
            m_HandleInfoResponseReader = new HandleInfoResponseReader();
            m_HandleStatusMessageReader = new HandleStatusMessageReader();
        }

        /// <inheritdoc />
        protected override void InitializePayloadMutexes()
        {
            // Both requests and both handlers lock these objects, so they must exist before any
            // request is sent.
            m_DeviceIdExtResponsePayloadMutex = new object();
            m_FirmwareVersionExtResponsePayloadMutex = new object();
        }
        
        /// <inheritdoc />
        protected override void InitializeResponseFields()
        {
            m_DeviceWakeupResponse = new DeviceWakeupResponse();
        }

        /// <summary>
        /// Each case must read exactly its own payload from the reader, or the bytes of the next
        /// message are read out of place.
        /// </summary>
        protected override void ReadMessage(byte headerCode, BinaryReader binaryReader)
        {
            switch (headerCode)
            {
                case 0x0B:
                    m_DeviceInfoResponseReader.Read(in binaryReader, out var deviceInfoResponsePayload);
                    onReceiveDeviceInfoResponse?.Invoke(deviceInfoResponsePayload);
                    break;
                case 0xD1:
                    m_DeviceIdExtResponseReader.Read(in binaryReader, out var deviceIdExtResponsePayload);
                    onReceiveDeviceIdExtResponse?.Invoke(deviceIdExtResponsePayload);
                    break;
                case 0xD2:
                    m_FirmwareVersionExtResponseReader.Read(in binaryReader, out var firmwareVersionExtResponsePayload);
                    onReceiveFirmwareVersionExtResponse?.Invoke(firmwareVersionExtResponsePayload);
                    break;
                case 0xD0:
                    m_HandleInfoResponseReader.Read(in binaryReader, out var handleInfoResponsePayload);
                    onReceiveHandleInfoResponse?.Invoke(handleInfoResponsePayload);
                    break;
                // This status message is read and then dropped, but it must still be read so that
                // its bytes leave the stream.
                case 0xDA:
                    m_HandleStatusMessageReader.Read(in binaryReader, out var handleStatusMessage);
                    break;
                // An unknown code cannot be skipped, since its length is not known, so the read
                // fails here.
                default:
                    // The format pads the byte to four hex digits, so code 0xAB shows as 0x00AB.
                    throw new Exception($"Unexpected header code: 0x{headerCode:X4}");
            }
        }

        private void DeviceIdExtResponsePayloadHandler(DeviceIdExtResponse payload)
        {
            // The mutex field is set only by InitializePayloadMutexes, hence the null-forgiving
            // operator.
            lock (m_DeviceIdExtResponsePayloadMutex!)
            {
                m_DeviceIdExtResponsePayload = payload;
            }
        }

        private void FirmwareVersionExtResponsePayloadHandler(FirmwareVersionExtResponse payload)
        {
            lock (m_FirmwareVersionExtResponsePayloadMutex!)
            {
                m_FirmwareVersionExtResponsePayload = payload;
            }
        }

        /// <summary>
        /// Sends the device wakeup request, must be performed on [BOOT] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Response as received from [BOOT] layer</returns>
        /// <exception cref="OperationCanceledException">Operation cancellation requested</exception>
        /// <exception cref="TimeoutException">Operation cancelled by timeout</exception>
        public (HeaderCode Code, DeviceInfoResponse? DeviceInfoResponsePayload, HandleInfoResponse? HandleInfoResponsePayload) SendDeviceWakeupRequest(CancellationToken token = default)
        {
            // The reset runs before the handlers are added, so a reply kept from an earlier call
            // cannot end this wait.
            m_DeviceWakeupResponse.Reset();
            // Wakeup may be answered by either device info or handle info; both handlers stay
            // attached and the first reply wins.
            onReceiveDeviceInfoResponse += m_DeviceWakeupResponse.DeviceInfoResponsePayloadHandler;
            onReceiveHandleInfoResponse += m_DeviceWakeupResponse.HandleInfoResponsePayloadHandler;
            try
            {
                Write(0x0A);
                // Throws on timeout or cancellation, and the finally block still detaches both
                // handlers.
                WaitForReceive(ref m_DeviceWakeupResponse, token);
                return m_DeviceWakeupResponse.AsTuple();
            }
            finally
            {
                // Detaching stops later replies from writing into the shared response between
                // calls.
                onReceiveDeviceInfoResponse -= m_DeviceWakeupResponse.DeviceInfoResponsePayloadHandler;
                onReceiveHandleInfoResponse -= m_DeviceWakeupResponse.HandleInfoResponsePayloadHandler;
            }
        }
        
        /// <summary>
        /// Sends the device wakeup request, must be performed on [BOOT] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Raises an exception on the next attempt to await or access result if cancellation is requested</returns>
        public Task<(HeaderCode Code, DeviceInfoResponse? DeviceInfoResponsePayload, HandleInfoResponse? HandleInfoResponsePayload)> SendDeviceWakeupRequestAsync(CancellationToken token = default)
            => Task.Run(() => SendDeviceWakeupRequest(token));

        /// <summary>
        /// Sends the device ID request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Response as received from [EXTENSION] layer</returns>
        /// <exception cref="OperationCanceledException">Operation cancellation requested</exception>
        /// <exception cref="TimeoutException">Operation cancelled by timeout</exception>
        public DeviceIdExtResponse SendDeviceIdExtRequest(CancellationToken token = default)
        {
            // The stale payload is cleared under lock, so that only a reply to this request can
            // end the wait.
            lock (m_DeviceIdExtResponsePayloadMutex!)
            {
                m_DeviceIdExtResponsePayload = null;
            }
            // The handler is added before the write, so a fast reply is not missed.
            onReceiveDeviceIdExtResponse += DeviceIdExtResponsePayloadHandler;
            try
            {
                Write(0xD1);
                return WaitForReceive(ref m_DeviceIdExtResponsePayload, m_DeviceIdExtResponsePayloadMutex, token);
            }
            finally
            {
                onReceiveDeviceIdExtResponse -= DeviceIdExtResponsePayloadHandler;
            }
        }
        
        /// <summary>
        /// Sends the device ID request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Raises an exception on the next attempt to await or access result if cancellation is requested</returns>
        public Task<DeviceIdExtResponse> SendDeviceIdExtRequestAsync(CancellationToken token = default)
            => Task.Run(() => SendDeviceIdExtRequest(token));

        /// <summary>
        /// Sends the firmware version request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Response as received from [EXTENSION] layer</returns>
        /// <exception cref="OperationCanceledException">Operation cancellation requested</exception>
        /// <exception cref="TimeoutException">Operation cancelled by timeout</exception>
        public FirmwareVersionExtResponse SendFirmwareVersionExtRequest(CancellationToken token = default)
        {
            // The old version is cleared first, so the wait returns only a reply that comes after
            // this request.
            lock (m_FirmwareVersionExtResponsePayloadMutex!)
            {
                m_FirmwareVersionExtResponsePayload = null;
            }
            onReceiveFirmwareVersionExtResponse += FirmwareVersionExtResponsePayloadHandler;
            try
            {
                Write(0xD2);
                return WaitForReceive(ref m_FirmwareVersionExtResponsePayload, m_FirmwareVersionExtResponsePayloadMutex, token);
            }
            finally
            {
                onReceiveFirmwareVersionExtResponse -= FirmwareVersionExtResponsePayloadHandler;
            }
        }
        
        /// <summary>
        /// Sends the firmware version request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <param name="token">Optional cancellation token</param>
        /// <returns>Raises an exception on the next attempt to await or access result if cancellation is requested</returns>
        public Task<FirmwareVersionExtResponse> SendFirmwareVersionExtRequestAsync(CancellationToken token = default)
            => Task.Run(() => SendFirmwareVersionExtRequest(token));

        /// <summary>
        /// Gathers the first of the two possible wakeup replies and records which header code it
        /// came with.
        /// </summary>
        private class DeviceWakeupResponse : VariegatedResponse
        {
            public DeviceInfoResponse? deviceInfoResponsePayload;
            public HandleInfoResponse? handleInfoResponsePayload;
            
            public override void Reset()
            {
                // The base reset runs first and clears the received flag and header code the
                // handlers test.
                base.Reset();
                deviceInfoResponsePayload = null;
                handleInfoResponsePayload = null;
            }

            /// <summary>
            /// The header code is stored as a byte and cast to HeaderCode, so the caller can tell
            /// which of the two payloads is set.
            /// </summary>
            public (HeaderCode Code, DeviceInfoResponse? DeviceInfoResponsePayload, HandleInfoResponse? HandleInfoResponsePayload) AsTuple() =>
                ((HeaderCode)headerCode, deviceInfoResponsePayload, handleInfoResponsePayload);

            public void DeviceInfoResponsePayloadHandler(DeviceInfoResponse payload)
            {
                lock (mutex!)
                {
                    // Only the first reply is kept; a later device info or handle info reply is
                    // ignored until Reset.
                    if (!received)
                    {
                        received = true;
                        // This records the code of the reply that arrived (0x0B for device info),
                        // not the request code 0x0A.
                        headerCode = 0x0B;
                        deviceInfoResponsePayload = payload;
                    }
                }
            }
            public void HandleInfoResponsePayloadHandler(HandleInfoResponse payload)
            {
                lock (mutex!)
                {
                    if (!received)
                    {
                        received = true;
                        // 0xD0 marks the handle info reply, so AsTuple callers know which payload
                        // is set.
                        headerCode = 0xD0;
                        handleInfoResponsePayload = payload;
                    }
                }
            }
        }
    }
}
