using System.Threading;
using System.IO;
using System;
using Valvalix.HardwareAPI.Protocol;
using System.Threading.Tasks;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    /// <summary>
    /// Dispatches decoded replies from the device handle to the events below, and offers blocking
    /// and task-based request methods on top of them.
    /// </summary>
    public class HandleMessageBus : AsyncMessageBus
    {   
        /// <summary>
        /// These events are raised from ReadMessage for every matching message, whether or not a
        /// request is waiting for it.
        /// </summary>
        public event Action<DeviceIdExtResponse> onReceiveDeviceIdExtResponse;
        public event Action<FirmwareVersionExtResponse> onReceiveFirmwareVersionExtResponse;
        public event Action<HandleInfoResponse> onReceiveHandleInfoResponse;
        public event Action<HandleErrorResponse> onReceiveHandleErrorResponse;
        public event Action<HandleStatusMessage> onReceiveHandleStatusMessage;

        private HandleErrorRequestWriter m_HandleErrorRequestWriter;

        private HandleStateMessageWriter m_HandleStateMessageWriter;

        private DeviceIdExtResponseReader m_DeviceIdExtResponseReader;

        private FirmwareVersionExtResponseReader m_FirmwareVersionExtResponseReader;

        private HandleInfoResponseReader m_HandleInfoResponseReader;

        private HandleErrorResponseReader m_HandleErrorResponseReader;

        private HandleStatusMessageReader m_HandleStatusMessageReader;

        private object m_DeviceIdExtResponsePayloadMutex;

        private object m_FirmwareVersionExtResponsePayloadMutex;

        private object m_HandleInfoResponsePayloadMutex;

        private object m_HandleErrorResponsePayloadMutex;

        private object m_HandleStatusMessagePayloadMutex;

        /// <summary>
        /// Each nullable slot holds the last reply captured for an in-flight request. Null means
        /// nothing has arrived since the slot was last cleared. The slot is only read or written
        /// under its matching mutex.
        /// </summary>
        private DeviceIdExtResponse? m_DeviceIdExtResponsePayload;

        private FirmwareVersionExtResponse? m_FirmwareVersionExtResponsePayload;

        private HandleInfoResponse? m_HandleInfoResponsePayload;

        private HandleErrorResponse? m_HandleErrorResponsePayload;

        private HandleStatusMessage? m_HandleStatusMessagePayload;

        /// <summary>
        /// The per-write timeout defaults to 100 ms and is handed to the base class together with
        /// the fixed value 1024.
        /// </summary>
        public HandleMessageBus(Stream stream, int millisecondsTimeoutPerWrite = 100) : base(stream, 1024, millisecondsTimeoutPerWrite)
        {
        }
        
        protected override void InitializeMessageWriters()
        {
            m_HandleErrorRequestWriter = new HandleErrorRequestWriter();
            m_HandleStateMessageWriter = new HandleStateMessageWriter();
        }

        protected override void InitializeMessageReaders()
        {
            m_DeviceIdExtResponseReader = new DeviceIdExtResponseReader();
            m_FirmwareVersionExtResponseReader = new FirmwareVersionExtResponseReader();
            m_HandleInfoResponseReader = new HandleInfoResponseReader();
            m_HandleErrorResponseReader = new HandleErrorResponseReader();
            m_HandleStatusMessageReader = new HandleStatusMessageReader();
        }

        protected override void InitializePayloadMutexes()
        {
            m_DeviceIdExtResponsePayloadMutex = new object();
            m_FirmwareVersionExtResponsePayloadMutex = new object();
            m_HandleInfoResponsePayloadMutex = new object();
            m_HandleErrorResponsePayloadMutex = new object();
            m_HandleStatusMessagePayloadMutex = new object();
        }

        /// <summary>
        /// The case labels are the raw header bytes in decimal: 209 = 0xD1, 210 = 0xD2, 208 = 0xD0,
        /// 223 = 0xDF, 218 = 0xDA. Dispatch does not go through the HeaderCode enum, so editing the
        /// enum leaves this switch unchanged.
        /// </summary>
        protected override void ReadMessage(byte headerCode, BinaryReader binaryReader)
        {
            switch (headerCode)
            {
                // Each reader consumes the payload from binaryReader before its event fires.
                // Subscribers therefore get a fully decoded struct, and the reader is positioned
                // past this message.
                case 209:
                {
                    m_DeviceIdExtResponseReader.Read(binaryReader, out var deviceIdExtResponse);
                    onReceiveDeviceIdExtResponse?.Invoke(deviceIdExtResponse);
                    break;
                }
                case 210:
                {
                    m_FirmwareVersionExtResponseReader.Read(binaryReader, out var firmwareVersionExtResponse);
                    onReceiveFirmwareVersionExtResponse?.Invoke(firmwareVersionExtResponse);
                    break;
                }
                case 208:
                {
                    m_HandleInfoResponseReader.Read(binaryReader, out var handleInfoResponse);
                    onReceiveHandleInfoResponse?.Invoke(handleInfoResponse);
                    break;
                }
                case 223:
                {
                    m_HandleErrorResponseReader.Read(binaryReader, out var handleErrorResponse);
                    onReceiveHandleErrorResponse?.Invoke(handleErrorResponse);
                    break;
                }
                case 218:
                {
                    m_HandleStatusMessageReader.Read(binaryReader, out var handleStatusMessage);
                    onReceiveHandleStatusMessage?.Invoke(handleStatusMessage);
                    break;
                }
                // Any header byte not listed throws. The X4 format pads to four hex digits, so
                // 0xDB is reported as 0x00DB.
                default:
                    throw new Exception($"Unexpected header code: 0x{headerCode:X4}");
            }
        }

        /// <summary>
        /// Subscribed only while a matching request is waiting. It overwrites the slot, so if two
        /// replies arrive before the waiter reads, the later one wins.
        /// </summary>
        private void DeviceIdExtResponsePayloadHandler(DeviceIdExtResponse payload)
        {
            lock(m_DeviceIdExtResponsePayloadMutex)
            {
                m_DeviceIdExtResponsePayload = payload;
            }
        }

        private void FirmwareVersionExtResponsePayloadHandler(FirmwareVersionExtResponse payload)
        {
            lock(m_FirmwareVersionExtResponsePayloadMutex)
            {
                m_FirmwareVersionExtResponsePayload = payload;
            }
        }

        private void HandleInfoResponsePayloadHandler(HandleInfoResponse payload)
        {
            lock(m_HandleInfoResponsePayloadMutex)
            {
                m_HandleInfoResponsePayload = payload;
            }
        }

        private void HandleErrorResponsePayloadHandler(HandleErrorResponse payload)
        {
            lock(m_HandleErrorResponsePayloadMutex)
            {
                m_HandleErrorResponsePayload = payload;
            }
        }

        private void HandleStatusMessagePayloadHandler(HandleStatusMessage payload)
        {
            lock(m_HandleStatusMessagePayloadMutex)
            {
                m_HandleStatusMessagePayload = payload;
            }
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// GET_DEVICE_ID_EXT (0xD1) header code, with the Data-less Request structure.
        /// This method returns the received payload from the GET_DEVICE_ID_EXT_RESPONSE (0xD1) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns the payload received from the <c>GET_DEVICE_ID_EXT_RESPONSE</c> (0xD1) message.</returns>
        public DeviceIdExtResponse SendDeviceIdExtRequest(CancellationToken token = default)
        {
            // The slot is cleared before subscribing and before writing. This stops a reply
            // captured by an earlier call from being returned as the answer to this one.
            lock(m_DeviceIdExtResponsePayloadMutex)
            {
                m_DeviceIdExtResponsePayload = default;
            }

            // The handler is subscribed before the request goes out, so a reply that arrives right
            // after the write is still captured.
            onReceiveDeviceIdExtResponse += DeviceIdExtResponsePayloadHandler;

            try
            {
                Write(0xD1);

                // WaitForReceive gets the same mutex the handler locks, so the slot is read and
                // written under one lock.
                return WaitForReceive<DeviceIdExtResponse>(ref m_DeviceIdExtResponsePayload, m_DeviceIdExtResponsePayloadMutex, token);
            }
            finally
            {
                // Unsubscribing in finally keeps handlers from piling up across calls, even when
                // the write throws or the wait is cancelled.
                onReceiveDeviceIdExtResponse -= DeviceIdExtResponsePayloadHandler;
            }
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// GET_DEVICE_ID_EXT (0xD1) header code, with the Data-less Request structure.
        /// This method returns the received payload from the GET_DEVICE_ID_EXT_RESPONSE (0xD1) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns an awaitable task that provides the received <c>GET_DEVICE_ID_EXT_RESPONSE</c> (0xD1) message.</returns>
        public Task<DeviceIdExtResponse> SendDeviceIdExtRequestAsync(CancellationToken token = default)
        {
            // The blocking call runs on a thread-pool thread. The token goes only to the inner
            // call and not to Task.Run, so cancelling before the task starts does not stop it from
            // being scheduled.
            return Task<DeviceIdExtResponse>.Run(() => {
                return SendDeviceIdExtRequest(token);
            });
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// GET_FIRMWARE_VERSION_EXT (0xD2) header code, with the Data-less Request structure.
        /// This method returns the received payload from the GET_FIRMWARE_VERSION_EXT_RESPONSE (0xD2) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns the payload received from the <c>GET_FIRMWARE_VERSION_EXT_RESPONSE</c> (0xD2) message.</returns>
        public FirmwareVersionExtResponse SendFirmwareVersionExtRequest(CancellationToken token = default)
        {
            // Cleared first, for the same reason as the device ID request, so an older firmware
            // reply is not returned.
            lock(m_FirmwareVersionExtResponsePayloadMutex)
            {
                m_FirmwareVersionExtResponsePayload = default;
            }

            onReceiveFirmwareVersionExtResponse += FirmwareVersionExtResponsePayloadHandler;

            try
            {
                // The request carries no data, only the header byte 0xD2. The reply comes back
                // under the same code.
                Write(0xD2);

                return WaitForReceive<FirmwareVersionExtResponse>(ref m_FirmwareVersionExtResponsePayload, m_FirmwareVersionExtResponsePayloadMutex, token);
            }
            finally
            {
                onReceiveFirmwareVersionExtResponse -= FirmwareVersionExtResponsePayloadHandler;
            }
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// GET_FIRMWARE_VERSION_EXT (0xD2) header code, with the Data-less Request structure.
        /// This method returns the received payload from the GET_FIRMWARE_VERSION_EXT_RESPONSE (0xD2) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns an awaitable task that provides the received <c>GET_FIRMWARE_VERSION_EXT_RESPONSE</c> (0xD2) message.</returns>
        public Task<FirmwareVersionExtResponse> SendFirmwareVersionExtRequestAsync(CancellationToken token = default)
        {
            return Task<FirmwareVersionExtResponse>.Run(() => {
                return SendFirmwareVersionExtRequest(token);
            });
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// DEVICE_WAKEUP (0x0A) header code, with the Data-less Request structure.
        /// This method returns the received payload from the HANDLE_ID (0xD0) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns the payload received from the <c>HANDLE_ID</c> (0xD0) message.</returns>
        public HandleInfoResponse SendDeviceWakeupRequest(CancellationToken token = default)
        {
            // The wakeup request goes out as 0x0A, but the reply is caught on HANDLE_ID (0xD0). So
            // this call also captures any 0xD0 message that arrives while it waits, not only one
            // caused by this wakeup.
            lock(m_HandleInfoResponsePayloadMutex)
            {
                m_HandleInfoResponsePayload = default;
            }

            onReceiveHandleInfoResponse += HandleInfoResponsePayloadHandler;

            try
            {
                Write(0x0A);

                return WaitForReceive<HandleInfoResponse>(ref m_HandleInfoResponsePayload, m_HandleInfoResponsePayloadMutex, token);
            }
            finally
            {
                onReceiveHandleInfoResponse -= HandleInfoResponsePayloadHandler;
            }
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// DEVICE_WAKEUP (0x0A) header code, with the Data-less Request structure.
        /// This method returns the received payload from the HANDLE_ID (0xD0) header code.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns an awaitable task that provides the received <c>HANDLE_ID</c> (0xD0) message.</returns>
        public Task<HandleInfoResponse> SendDeviceWakeupRequestAsync(CancellationToken token = default)
        {
            return Task<HandleInfoResponse>.Run(() => {
                return SendDeviceWakeupRequest(token);
            });
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// HANDLE_ERROR (0xDF) header code, with the HandleErrorRequest structure.
        /// This method returns the received payload from the HANDLE_ERROR (0xDF) header code.
        /// </summary>
        /// <param name="requestPayload">Input payload for a HandleErrorRequest structure.</param>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns the payload received from the <c>HANDLE_ERROR</c> (0xDF) message.</returns>
        public HandleErrorResponse SendHandleErrorRequest(HandleErrorRequest requestPayload, CancellationToken token = default)
        {
            // The request and its reply share the header byte 0xDF. Only incoming 0xDF messages
            // reach this slot.
            lock(m_HandleErrorResponsePayloadMutex)
            {
                m_HandleErrorResponsePayload = default;
            }

            onReceiveHandleErrorResponse += HandleErrorResponsePayloadHandler;

            try
            {
                // The payload is serialized by the error-request writer right after the header
                // byte.
                Write(0xDF, m_HandleErrorRequestWriter, requestPayload);

                return WaitForReceive<HandleErrorResponse>(ref m_HandleErrorResponsePayload, m_HandleErrorResponsePayloadMutex, token);
            }
            finally
            {
                onReceiveHandleErrorResponse -= HandleErrorResponsePayloadHandler;
            }
        }

        /// <summary>
        /// Performs a blocking request and response to the firmware, using the 
        /// HANDLE_ERROR (0xDF) header code, with the HandleErrorRequest structure.
        /// This method returns the received payload from the HANDLE_ERROR (0xDF) header code.
        /// </summary>
        /// <param name="requestPayload">Input payload using the HandleErrorRequest structure.</param>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the request and response.</param>
        /// <returns>Returns an awaitable task that provides the received <c>HANDLE_ERROR</c> (0xDF) message.</returns>
        public Task<HandleErrorResponse> SendHandleErrorRequestAsync(HandleErrorRequest requestPayload, CancellationToken token = default)
        {
            return Task<HandleErrorResponse>.Run(() => {
                return SendHandleErrorRequest(requestPayload, token);
            });
        }

        /// <summary>
        /// Initiates a <c>HANDLE_STATE</c> (0xDB) message using the <c>HandleStateMessage</c> structure.
        /// </summary>
        /// <param name="messagePayload">Input payload for a <c>HandleStateMessage</c> structure.</param>
        public void SendHandleStateMessage(HandleStateMessage messagePayload)
        {
            // This is send-only: nothing is subscribed and no reply is awaited, so write failures
            // are the only feedback.
            Write(0xDB, m_HandleStateMessageWriter, messagePayload);
        }

        /// <summary>
        /// Blocks waiting to receive a <c>HANDLE_STATUS</c> (0xDA) message that contains
        /// a <c>HandleStatusMessage</c> structure.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the wait.</param>
        /// <returns>Returns the payload received from the <c>HANDLE_STATUS</c> (0xDA) message.</returns>
        public HandleStatusMessage ReceiveHandleStatusMessage(CancellationToken token = default)
        {
            // Clearing the slot means only a status message received after this point is returned,
            // never one that came in earlier.
            lock(m_HandleStatusMessagePayloadMutex)
            {
                m_HandleStatusMessagePayload = default;
            }

            onReceiveHandleStatusMessage += HandleStatusMessagePayloadHandler;

            try
            {
                // No request is written. The call depends entirely on the device sending 0xDA on
                // its own, and it waits until one arrives or the token is cancelled.
                return WaitForReceive<HandleStatusMessage>(ref m_HandleStatusMessagePayload, m_HandleStatusMessagePayloadMutex, token);
            }
            finally
            {
                onReceiveHandleStatusMessage -= HandleStatusMessagePayloadHandler;
            }
        }

        /// <summary>
        /// Waits asynchroneously to receive a <c>HANDLE_STATUS</c> (0xDA) message that contains
        /// a <c>HandleStatusMessage</c> structure.
        /// </summary>
        /// <param name="token">The <c>CancellationToken</c> to use for cancelling the wait.</param>
        /// <returns>Returns an awaitable task that provides the received <c>HANDLE_STATUS</c> (0xDA) message.</returns>
        public Task<HandleStatusMessage> ReceiveHandleStatusMessageAsync(CancellationToken token = default)
        {
            // Runs on a thread-pool thread. The same token rule applies as for the other async
            // wrappers.
            return Task<HandleStatusMessage>.Run(() => {
                return ReceiveHandleStatusMessage(token);
            });
        }
    }
}
