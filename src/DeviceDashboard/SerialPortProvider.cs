/*
 * Tracks the system's serial ports and probes each newly listed one on a background task, which
 * sends a wakeup request and sorts the port as accepted, rejected or excepted by the reply.
 * Update, on the main thread, compares the current names with the listed set, starts probes for
 * new ones and raises delist and accept events. m_Mutex guards the name sets, task map, info and
 * queues; m_ListMutex guards the open ports, buses and running tasks that OnDestroy disposes and
 * waits on. OnDestroy cancels the shared token and blocks until the running-task list is empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Valvalix.HardwareAPI;
using Valvalix.HardwareAPI.Internal.Remote;
using Valvalix.HardwareAPI.Interop;
using Valvalix.HardwareAPI.Runtime.Generated;
using Valvalix.IO.Ports;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.DeviceDashboard
{
    public class SerialPortProvider : MonoBehaviour
    {
        /// <summary>
        /// The two locks are only ever taken one after the other, never one inside the other on the
        /// same thread.
        /// </summary>
        private object m_Mutex = new object();
        private object m_ListMutex = new object();
        
        /// <summary>
        /// m_Known keeps every name ever seen and never shrinks; m_Listed holds the names present
        /// at the last Update.
        /// </summary>
        private HashSet<string> m_Known = new HashSet<string>();
        private HashSet<string> m_Listed = new HashSet<string>();

        /// <summary>
        /// An entry means a probe for that port has been started and has not yet reached its final
        /// cleanup; Query reports such ports as Awaiting.
        /// </summary>
        private Dictionary<string, Task> m_Tasks = new Dictionary<string, Task>();
        
        /// <summary>
        /// Per port, this holds the device type, the controller reply, the tool reply and a display
        /// name (Item4), which stays null until a name is found.
        /// </summary>
        private Dictionary<string, (DeviceType, DeviceInfoResponse?, HandleInfoResponse?, string)> m_Info =
            new Dictionary<string, (DeviceType, DeviceInfoResponse?, HandleInfoResponse?, string)>();

        /// <summary>
        /// These hold the outcome of the last probe. PollLocked clears all three before a new one,
        /// so a port is in at most one.
        /// </summary>
        private HashSet<string> m_Excepted = new HashSet<string>();
        private HashSet<string> m_Accepted = new HashSet<string>();
        private HashSet<string> m_Rejected = new HashSet<string>();
        
        /// <summary>
        /// Scratch list reused by Update for names to drop from m_Listed after the loop, since a
        /// HashSet can't be changed while it is enumerated.
        /// </summary>
        private List<string> m_Removals = new List<string>();
        /// <summary>
        /// Filled by probes and drained by Update on the main thread, where the events are raised.
        /// </summary>
        private Queue<string> m_AcceptedQueue = new Queue<string>();
        private Queue<string> m_DelistedQueue = new Queue<string>();

        [SerializeField]
        private UnityEvent<string> m_OnAccept = new UnityEvent<string>();

        [SerializeField]
        private UnityEvent<string> m_OnDelist = new UnityEvent<string>();

        /// <summary>
        /// Ports, buses and tasks now in use, kept so OnDestroy can dispose the first two and wait
        /// for the last to empty.
        /// </summary>
        List<SerialPort> m_ActivePorts = new List<SerialPort>();
        List<DiscoveryMessageBus> m_ActiveConnections = new List<DiscoveryMessageBus>();
        List<Task> m_ActiveTasks = new List<Task>();
        
        /// <summary>
        /// Created in Start; every probe and retry checks this token before each step.
        /// </summary>
        private CancellationTokenSource m_CancellationTokenSource;
        private CancellationToken m_CancellationToken;

        /// <summary>
        /// Clears the target first, then copies under m_Mutex; names of ports since removed are
        /// still included.
        /// </summary>
        public void CopyKnown(ICollection<string> portNames)
        {
            portNames.Clear();
            
            lock (m_Mutex)
            {
                foreach (string knownPortName in m_Known)
                {
                    portNames.Add(knownPortName);
                }
            }
        }

        /// <summary>
        /// Checks run in order: a running probe wins over any earlier outcome, then an I/O failure,
        /// then acceptance. A port that ended with an unsupported reply is in no set and reports
        /// Rejected with null info; a name not in m_Listed reports Unlisted.
        /// </summary>
        public (SerialPortStatus status, (DeviceType deviceType, DeviceInfoResponse? info, HandleInfoResponse? handle, string name)? info) Query(string portName)
        {
            lock (m_Mutex)
            {
                if (m_Listed.Contains(portName))
                {
                    if (m_Tasks.ContainsKey(portName))
                    {
                        return (SerialPortStatus.Awaiting, null);
                    }

                    if (m_Excepted.Contains(portName))
                    {
                        return (SerialPortStatus.Excepted, null);
                    }

                    var status = m_Accepted.Contains(portName)
                        ? SerialPortStatus.Accepted
                        : SerialPortStatus.Rejected;

                    if (m_Info.TryGetValue(portName, out var info))
                    {
                        return (status, info);
                    }

                    return (status, null);
                }

                return (SerialPortStatus.Unlisted, null);
            }
        }

        public UnityEvent<string> onAccept => m_OnAccept;
        public UnityEvent<string> onDelist => m_OnDelist;
        
        private void Start()
        {
            m_CancellationTokenSource = new CancellationTokenSource();
            m_CancellationToken = m_CancellationTokenSource.Token;
        }

        /// <summary>
        /// Yields only accepted ports that are still listed. As an iterator, it takes m_Mutex on
        /// the first MoveNext and holds it across every yield until the loop ends or the enumerator
        /// is disposed, so the caller's loop body runs under the lock.
        /// </summary>
        public IEnumerable<string> GetPortNames()
        {
            lock (m_Mutex)
            {
                foreach (string portName in m_Accepted)
                {
                    if (m_Listed.Contains(portName))
                    {
                        yield return portName;
                    }
                }
            }
        }
        
        /// <summary>
        /// The caller must hold m_Mutex, as both callers do. A port whose probe is still running is
        /// skipped with a warning; otherwise its old info and status are cleared, so Query reports
        /// Awaiting until the new probe ends.
        /// </summary>
        private void PollLocked(string portName)
        {
            if (m_Tasks.ContainsKey(portName))
            {
                Debug.LogWarning("Aborting, task already defined.", this);
                return;
            }
            
            m_Info.Remove(portName);
            m_Excepted.Remove(portName);
            m_Accepted.Remove(portName);
            m_Rejected.Remove(portName);

            Task task = null;

            // Once OnDestroy has cancelled, this throws in the caller instead of starting a probe.
            m_CancellationToken.ThrowIfCancellationRequested();
            task = Task.Run(() =>
            {
                // The lambda spins until the task variable it captures has been assigned, since it
                // needs its own Task to add to m_ActiveTasks.
                do
                {
                } while (task == null);

                m_CancellationToken.ThrowIfCancellationRequested();

                lock (m_ListMutex)
                {
                    m_CancellationToken.ThrowIfCancellationRequested();
                    m_ActiveTasks.Add(task);
                }

                try
                {
                    (HeaderCode responseHeaderCode, 
                        DeviceInfoResponse? deviceInfoResponse, 
                        HandleInfoResponse? handleInfoResponse) responseInfo;
                
                    SerialPort serialPort = null;
                    try
                    {
                        lock (m_ListMutex)
                        {
                            m_CancellationToken.ThrowIfCancellationRequested();
                            serialPort = new SerialPort(portName);
                            m_ActivePorts.Add(serialPort);
                        }
    
                        // Bytes left over from before are discarded so the wakeup reply isn't
                        // mixed with them.
                        serialPort.Open();
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();
    
    
                        DiscoveryMessageBus discoveryMessageBus = null;
                        try
                        {
                            lock (m_ListMutex)
                            {
                                m_CancellationToken.ThrowIfCancellationRequested();
                                
                                discoveryMessageBus = new DiscoveryMessageBus(serialPort.BaseStream, 100);
                                m_ActiveConnections.Add(discoveryMessageBus);
                            }

                            // The reply's header code picks the branch below; the optional parts
                            // carry controller or tool details.
                            responseInfo = discoveryMessageBus.SendDeviceWakeupRequest(m_CancellationToken);
                        }
                        finally
                        {
                            // Bus and port are disposed and dropped from the shutdown lists
                            // whether the request returned or threw. This happens under
                            // m_ListMutex so OnDestroy never enumerates the lists while they
                            // change.
                            if(discoveryMessageBus != null)
                            {
                                lock (m_ListMutex)
                                {
                                    discoveryMessageBus.Dispose();
                                    m_ActiveConnections.Remove(discoveryMessageBus);
                                }
                            }
                        }

                    }
                    finally
                    {
                        if(serialPort != null)
                        {
                            lock (m_ListMutex)
                            {
                                serialPort.Dispose();
                                m_ActivePorts.Remove(serialPort);
                            }
                        }
                    }

                    lock (m_Mutex)
                    {
                        switch (responseInfo.responseHeaderCode)
                        {
                            case HeaderCode.DEVICE_ID:

                                // Controller: the name is taken from the local cache when present;
                                // otherwise it is fetched remotely and, on success, written to the
                                // cache.
                                m_Info[portName] = (
                                    DeviceType.Controller,
                                    responseInfo.deviceInfoResponse,
                                    null,
                                    null);

                                var deviceInfoResponse = (responseInfo.deviceInfoResponse!).Value;

                                if (InteropUtility.TryGetDeviceNameCacheEntry(SystemInformationReader.defaultReader, deviceInfoResponse.deviceModelNumber,
                                        deviceInfoResponse.deviceId, out string? deviceName))
                                {
                                    // The tuple is a value type, so it is read out, changed and
                                    // stored back.
                                    var info = m_Info[portName];
                                    info.Item4 = deviceName;
                                    m_Info[portName] = info;

                                    Debug.Log("Got name from cache: " + deviceName);
                                }
                                else
                                {
                                    Task<string> getDeviceNameTask = Strapi.GetDeviceName(deviceInfoResponse.deviceModelNumber,
                                        deviceInfoResponse.deviceId);

                                    // Blocks this background task until the lookup ends, with
                                    // m_Mutex let go meanwhile, so Query and Update go on; the
                                    // running probe keeps others off this port. A failed lookup
                                    // leaves the name null and caches nothing.
                                    Monitor.Exit(m_Mutex);
                                    try
                                    {
                                        getDeviceNameTask.Wait();
                                    }
                                    catch (AggregateException)
                                    {
                                    }
                                    finally
                                    {
                                        Monitor.Enter(m_Mutex);
                                    }
                                    if (getDeviceNameTask.IsCompletedSuccessfully)
                                    {
                                        deviceName = getDeviceNameTask.Result;
                                        Debug.Log("Got name from Strapi: " + deviceName);
                                        
                                        var info = m_Info[portName];
                                        info.Item4 = deviceName;
                                        m_Info[portName] = info;

                                        InteropUtility.SetDeviceNameCacheEntry(deviceInfoResponse.deviceModelNumber,
                                            deviceInfoResponse.deviceId, getDeviceNameTask.Result);
                                    }
                                }

                                // Accepted only for model 4 with hardware version 6 or more; model
                                // 4 version 5, or any other model, is rejected. Accepted ports are
                                // also queued for Update to announce.
                                if (deviceInfoResponse.deviceModelNumber == 4 &&
                                    deviceInfoResponse.deviceHardwareVersion >= 6)
                                {
                                    m_Accepted.Add(portName);
                                    m_AcceptedQueue.Enqueue(portName);
                                }
                                else
                                {
                                    m_Rejected.Add(portName);
                                }

                                break;

                            case HeaderCode.HANDLE_ID:

                                m_Info[portName] = (
                                    DeviceType.Tool,
                                    null,
                                    responseInfo.handleInfoResponse,
                                    null);

                                var handleInfoResponse = (responseInfo.handleInfoResponse!).Value;

                                // Tool: accepted only when both model and hardware version equal
                                // 1.
                                if (handleInfoResponse.deviceModelNumber == 1 &&
                                    handleInfoResponse.deviceHardwareVersion == 1)
                                {
                                    m_Accepted.Add(portName);
                                    m_AcceptedQueue.Enqueue(portName);
                                }
                                else
                                {
                                    m_Rejected.Add(portName);
                                }

                                break;

                            // This throws a plain Exception that isn't caught here, so the port
                            // ends in no status set and is not retried.
                            default:
                                throw new Exception("Device type not supported.");
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                    lock(m_Mutex)
                    {
                        m_Excepted.Add(portName);

                        m_CancellationToken.ThrowIfCancellationRequested();
                
                        // Made before it starts, so it finds itself for m_ActiveTasks.
                        Task waitTask = null;
                        waitTask = new Task(() =>
                        {
                            try
                            {
                                lock (m_ListMutex)
                                {
                                    m_CancellationToken.ThrowIfCancellationRequested();
                                    
                                    m_ActiveTasks.Add(waitTask);
                                }
                                
                                // Spins for 1000 ms, checking the token on each pass so a cancel
                                // ends the wait at once.
                                var stopwatch = new System.Diagnostics.Stopwatch();
                                stopwatch.Start();
                                while (stopwatch.Elapsed.TotalMilliseconds < 1000)
                                {
                                    m_CancellationToken.ThrowIfCancellationRequested();
                                }

                                lock (m_Mutex)
                                {
                                    m_CancellationToken.ThrowIfCancellationRequested();
                                    // Recurses into a new probe; this repeats every second for as
                                    // long as the port is listed and keeps failing with I/O
                                    // errors. A port listed again later is probed by Update.
                                    if (m_Listed.Contains(portName))
                                    {
                                        PollLocked(portName);
                                    }
                                }
                            }
                            finally
                            {
                                lock (m_ListMutex)
                                {
                                    m_ActiveTasks.Remove(waitTask);
                                }
                            }
                        });
                        waitTask.Start();
                    }
                }
                finally
                {
                    // Cleanup runs however the probe ended: on IOException, another exception or a
                    // cancel. m_Tasks is cleared last, which lets Update announce an accepted
                    // port.
                    lock (m_ListMutex)
                    {
                        m_ActiveTasks.Remove(task);
                    }
                    
                    lock (m_Mutex)
                    {
                        m_Tasks.Remove(portName);
                    }
                }
            });

            lock (m_Mutex)
            {
                // The caller still holds m_Mutex, so the task can't record results or reach its
                // own m_Tasks removal before this entry exists.
                m_Tasks.Add(portName, task);
            }
        }

        /// <summary>
        /// Runs each frame on the main thread. Listed ports missing from the system's names are
        /// queued for delisting, and each new name is added to m_Known and m_Listed and probed
        /// once.
        /// </summary>
        void Update()
        {
            string[] portNames = SerialPort.GetPortNames();

            lock (m_Mutex)
            {
                foreach (var listPortName in m_Listed)
                {
                    var index = Array.IndexOf(portNames, listPortName);
                    if (index == -1)
                    {
                        m_Removals.Add(listPortName);
                        m_DelistedQueue.Enqueue(listPortName);
                    }
                }

                foreach (var portName in portNames)
                {
                    m_Known.Add(portName);

                    if (m_Listed.Add(portName))
                    {
                        PollLocked(portName);
                    }
                }

                // Delist listeners still find the port listed, with its info. Only a port that
                // was accepted is delisted, as only it was announced.
                while (m_DelistedQueue.Count > 0)
                {
                    // Events are raised with m_Mutex held; listeners that call Query or
                    // GetPortNames from this thread re-enter it, which Monitor allows.
                    var portName = m_DelistedQueue.Dequeue();
                    if (m_Accepted.Contains(portName))
                        m_OnDelist.Invoke(portName);
                }

                foreach (var removal in m_Removals)
                {
                    m_Listed.Remove(removal);
                }

                m_Removals.Clear();

                // A port is announced once its probe has ended, so accept listeners find its info.
                while (m_AcceptedQueue.Count > 0 && !m_Tasks.ContainsKey(m_AcceptedQueue.Peek()))
                {
                    // The queue stops at its head: with COM3 still probing ahead of a finished
                    // COM4, neither is announced this frame.
                    var portName = m_AcceptedQueue.Dequeue();
                    m_OnAccept.Invoke(portName);
                }
            }
        }

        /// <summary>
        /// Cancels first so no new probe or retry starts. Then, every 10 ms, it disposes all open
        /// buses and ports so blocked reads end, until no task is left in m_ActiveTasks; the main
        /// thread is blocked meanwhile.
        /// </summary>
        void OnDestroy()
        {
            m_CancellationTokenSource.Cancel();

            while (true)
            {
                lock (m_ListMutex)
                {
                    foreach (var activeConnection in m_ActiveConnections)
                    {
                        activeConnection.Dispose();
                    }

                    foreach (var activePort in m_ActivePorts)
                    {
                        activePort.Dispose();
                    }
                }
                
                Thread.Sleep(10);

                lock (m_ListMutex)
                {
                    if (m_ActiveTasks.Count == 0)
                    {
                        break;
                    }
                }
            }
        }
    }
}
