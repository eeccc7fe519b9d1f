/*
 * Talks to one wireless tool over a serial port on a background loop and passes its latest status
 * to the main thread. Bind stores the port and device id, loads a saved orientation offset from
 * PlayerPrefs and starts HandleThread through Run, and it takes effect only once. HandleThread
 * opens the port and listens for status messages. It throws an IO timeout when more than 1000 ms
 * pass after the last status, sends queued handle-state messages, and waits 5 ms. IO errors are
 * stored and retried after 1000 ms, while other errors end the loop. Status fields are written and
 * read under m_StatusMutex, and Update turns them into age text, calibration and the transform's
 * rotation.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Valvalix.HardwareAPI.Runtime.Generated;
using Valvalix.HardwareAPI.Unity;
using Valvalix.IO.Ports;
using Valvalix.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Valvalix.DeviceDashboard
{
    public class WirelessTool : AsyncBehaviour, IFrameRateProvider
    {
        /// <summary>
        /// Makes Bind and Update's check of m_DidBind exclusive, so Update never sees a
        /// half-finished Bind.
        /// </summary>
        object m_BindMutex = new object();

        object m_IOExceptionMutex = new object();

        [SerializeField, HideInInspector] int[] m_Swizzle = new int[4] { 0, 1, 2, 3 };
        [SerializeField, HideInInspector] bool[] m_Invert = new bool[4];
        [SerializeField, HideInInspector] Vector3 m_Frame = new Vector3(0, 0, 0);

        public GraphicsToggle graphics;

        public HapticThreadDataProvider dataProvider;

        bool m_DidBind;

        string m_PortName;

        ushort m_DeviceID;

        /// <summary>
        /// SetUserData fills the queue and the connection loop drains it; ConcurrentQueue lets both
        /// sides work without a shared lock.
        /// </summary>
        ConcurrentQueue<(HeaderCode, object)> m_SendQueue = new ConcurrentQueue<(HeaderCode, object)>();

        object m_StatusMutex = new object();

        Quaternion m_Quaternion = Quaternion.identity;

        [SerializeField, HideInInspector]
        Quaternion m_OrientationOffset = Quaternion.identity;

        System.IO.IOException m_IOException;

        public IOException exception
        {
            get
            {
                lock (m_IOExceptionMutex)
                {
                    return m_IOException;
                }
            }
        }

        /// <summary>
        /// Null until the first status for this device arrives, and Update does nothing until then.
        /// </summary>
        DateTime? m_StatusTimestamp;

        byte[] m_UserData;


        /// <summary>
        /// Before the first status m_UserData is null, so check userDataLength first; an index past
        /// the length throws.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                lock (m_StatusMutex)
                {
                    return m_UserData[index];
                }
            }
        }

        public int userDataLength
        {
            get
            {
                lock (m_StatusMutex)
                {
                    return m_UserData?.Length ?? 0;
                }
            }
        }

        byte m_HallEffectSensorLevel;

        public bool isAttached
        {
            get
            {
                lock (m_StatusMutex)
                {
                    // Only level 1 counts as attached; every other value reads as detached.
                    return m_HallEffectSensorLevel == 1;
                }
            }
        }

        public Quaternion quaternion
        {
            get
            {
                lock (m_StatusMutex)
                {
                    return m_Quaternion;
                }
            }
        }

        bool m_CalibrateOrientation;

        object m_FrameCounterMutex = new object();

        public int targetFrequency => 60;

        /// <summary>
        /// Counts statuses for this device over the last wall-clock second; for example, 58
        /// messages in that window gives 58.
        /// </summary>
        public int actualFrequency { get; private set; }

        void Start()
        {
            StartCoroutine(MonitorFramesPerSecond());
            graphics.Hide();
        }

        IEnumerator MonitorFramesPerSecond()
        {
            while (true)
            {
                // Realtime waiting keeps Time.timeScale from stretching the one-second window.
                yield return new WaitForSecondsRealtime(1);
                // Read and reset happen under one lock, so a status counted between them is not
                // lost.
                lock (m_FrameCounterMutex)
                {
                    actualFrequency = m_FrameCounter;
                    m_FrameCounter = 0;
                }
            }
        }

        /// <summary>
        /// Queued messages survive a reconnect and go out once the loop runs again. m_DeviceID is
        /// read now, so a call made before Bind uses 0.
        /// </summary>
        public void SetUserData(byte[] userData)
        {
            m_SendQueue.Enqueue((HeaderCode.HANDLE_STATE, new HandleStateMessage()
            {
                deviceId = m_DeviceID,
                userData = userData,
            }));
        }

        int m_ReceiveCount;

        private void HandleThread(System.Threading.CancellationToken token)
        {
            while (true)
            {
                try
                {
                    using (var sp = new SerialPort(m_PortName))
                    {
                        sp.Open();
                        // Clearing both buffers drops bytes left from before this open, so the bus
                        // starts on fresh traffic.
                        sp.DiscardInBuffer();
                        sp.DiscardOutBuffer();

                        Debug.Log("SerialPort open and buffers discarded.", this);
                        using (var mb = new HandleMessageBus(sp.BaseStream, 100))
                        {
                            var sw = new Stopwatch();

                            Debug.Log("Connection initialized.", this);
                            var swMutex = new object();
                            Action<HandleStatusMessage> onReceiveStatus = m =>
                            {
                                lock (swMutex)
                                {
                                    // Every status restarts the timeout clock, even a status for
                                    // another device id.
                                    sw.Restart();
                                }
                                // Only statuses for the bound device change shared state or the
                                // frame count.
                                if (m.deviceId == m_DeviceID)
                                {
                                    lock (m_FrameCounterMutex)
                                    {
                                        m_FrameCounter++;
                                    }
                                    lock (m_StatusMutex)
                                    {
                                        m_ReceiveCount++;
                                        m_StatusTimestamp = DateTime.Now;
                                        m_UserData = m.userData;
                                        m_HallEffectSensorLevel = m.hallEffectSensorLevel;
                                        // Built in x, y, z, w order; Update remaps it before use.
                                        m_Quaternion = new Quaternion(m.orientationX, m.orientationY, m.orientationZ, m.orientationW);
                                    }
                                }

                            };

                            try
                            {
                                mb.onReceiveHandleStatusMessage += onReceiveStatus;
                                while (true)
                                {
                                    lock(swMutex)
                                    {
                                        // Throwing IOException leads to the reconnect branch, and
                                        // the using blocks dispose the bus and port on the way
                                        // out.
                                        if (sw.Elapsed.TotalMilliseconds > 1000)
                                        {
                                            throw new IOException("Status timeout exceeded.");
                                        }
                                    }
                                    // Drains everything queued on each pass, roughly every 5 ms.
                                    while (m_SendQueue.TryDequeue(out var message))
                                    {
                                        if(message.Item1 == HeaderCode.HANDLE_STATE)
                                        {
                                            mb.SendHandleStateMessage((HandleStateMessage)message.Item2);
                                        }
                                        else
                                        {
                                            // Any other header falls to the general catch, which
                                            // rethrows and ends the loop.
                                            throw new Exception();
                                        }
                                    }
                                    Wait(5, token);
                                }
                            }
                            finally
                            {
                                // The handler is detached before the bus is disposed, however the
                                // inner loop exits.
                                mb.onReceiveHandleStatusMessage -= onReceiveStatus;
                            }
                        }
                    }
                }
                catch (IOException ioe)
                {
                    Debug.LogException(ioe, this);
                    // simulation task interrupted due to communication error. may be recoverable.
                    lock (m_IOExceptionMutex)
                    {
                        // Keeps the most recent IO error for the exception property; a later
                        // successful reconnect does not clear it.
                        m_IOException = ioe;
                    }
                    // wait then re-connect.
                    Debug.Log("Waiting 1000ms before attempting to re-connect.", this);
                    Wait(1000, token);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                    // simulation task interrupted due to fatal exception.
                    throw new Exception("Caught exception in wireless tool communication task.", e);
                }

                Debug.Log("Attempting to re-connect...", this);
            }
        }

        public void Bind(string portName, ushort deviceId)
        {
            lock (m_BindMutex)
            {
                // A second Bind only logs an error; the first port and id stay in use.
                if (m_DidBind)
                {
                    Debug.LogError("Already bound.", this);
                    return;
                }

                m_PortName = portName;
                m_DeviceID = deviceId;


                // Load tool orientation alignment offset from prefs.
                string calibrationKey = PlayerPrefsUtility.Key(PlayerPrefsUtility.Scope("Valvalix", nameof(WirelessTool), m_PortName, $"{m_DeviceID}"), "calibration");
                if (PlayerPrefs.HasKey(calibrationKey))
                {
                    m_OrientationOffset = JsonUtility.FromJson<Quaternion>(PlayerPrefs.GetString(calibrationKey));
                }

                // Run is called before m_DidBind is set, and both happen inside the lock, so
                // Update never sees the flag before the loop has been started.
                Run(HandleThread);
                m_DidBind = true;
            }
        }

        public void CalibrateOrientation()
        {
            // Only sets a flag; the next Update that has a status applies it on the main thread,
            // where PlayerPrefs is used.
            m_CalibrateOrientation = true;
        }

        static readonly Vector3 s_Frame = new Vector3(0, 0, 0);

        void Update()
        {
            lock (m_BindMutex)
            {
                if (m_DidBind)
                {
                    lock (m_StatusMutex)
                    {
                        if (m_StatusTimestamp.HasValue)
                        {
                            m_ReceiveCountMainThread = m_ReceiveCount;

                            // Update tool timestamp ui text.
                            var delta = (DateTime.Now - m_StatusTimestamp.Value);
                            // For example, 0.4 s shows "just now", 30 s shows "30.0 seconds ago"
                            // and 90 s shows "1.5 minutes ago", since TotalMinutes is 1.5.
                            if (delta.TotalSeconds < 1)
                            {
                                m_StatusTimestampMainThread = $"just now";
                            }
                            else if (delta.TotalDays > 1)
                            {
                                m_StatusTimestampMainThread = $"{delta.TotalDays:0.0} days ago";
                            }
                            else if (delta.TotalHours > 1)
                            {
                                m_StatusTimestampMainThread = $"{delta.TotalHours:0.0} hours ago";
                            }
                            else if (delta.TotalMinutes > 1)
                            {
                                m_StatusTimestampMainThread = $"{delta.TotalMinutes:0.0} minutes ago";
                            }
                            else
                            {
                                m_StatusTimestampMainThread = $"{delta.TotalSeconds:0.0} seconds ago";
                            }

                            // Update tool orientation gfx.
                            var q = m_Quaternion;
                            // Negating all four components gives the same rotation, so the net
                            // effect is swapping the x and y parts of the incoming quaternion.
                            var r = new Quaternion(-q.y, -q.x, -q.z, -q.w);
                            if (m_CalibrateOrientation)
                            {
                                // Storing the inverse makes m_OrientationOffset * r the identity
                                // right now, so the tool's current pose becomes its rest pose,
                                // saved under the same key that Bind loads.
                                m_OrientationOffset = Quaternion.Inverse(r);
                                string calibrationKey = PlayerPrefsUtility.Key(PlayerPrefsUtility.Scope("Valvalix", nameof(WirelessTool), m_PortName, $"{m_DeviceID}"), "calibration");
                                PlayerPrefs.SetString(calibrationKey, JsonUtility.ToJson(m_OrientationOffset));
                                m_CalibrateOrientation = false;
                            }

                            // s_Frame is zero, so ef and er are identity and the result reduces to
                            // m_OrientationOffset * r.
                            var ef = Quaternion.Euler(s_Frame);
                            var er = Quaternion.Inverse(ef);
                            transform.localRotation = er * m_OrientationOffset * r * ef;
                            // isAttached takes m_StatusMutex again, and C# locks are reentrant, so
                            // this nested lock on the same thread does not deadlock.
                            graphics.SetVisible(isAttached);
                        }
                    }
                }
            }
        }

        [SerializeField, HideInInspector] int m_ReceiveCountMainThread;
        [SerializeField, HideInInspector] string m_StatusTimestampMainThread;

        [SerializeField, Delayed, Tooltip("Status message receipt frequency."), Range(30, 10000)]
        int m_FrameCounter;
    }
}
