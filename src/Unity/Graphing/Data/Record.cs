/*
 * Records values into time series held in one static concurrent dictionary, so any code can log a
 * value with a single call and get a series back to plot. Each call builds a Key from the current
 * thread, the full call-stack text, an optional id and the value type. It then finds or creates
 * the matching series and appends a timestamped sample. The Data overloads append without locking.
 * The ConcurrentData overloads append under a per-series mutex and return that mutex so readers
 * can lock on it too.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Valvalix.Unity.Graphing.Data {

    public static class Record
    {
        /// <summary>
        /// Holds one boxed LockedTimeSeries&lt;T&gt; per key, where T is the key's type. Nothing in
        /// this class removes entries, so every series created stays for the life of the process.
        /// </summary>
        static ConcurrentDictionary<Key, object> s_Series = new ConcurrentDictionary<Key, object>();
        /// <summary>
        /// Pairs a series with a lock object made once alongside it, so every caller reaching the
        /// same key locks on the same mutex.
        /// </summary>
        class LockedTimeSeries<T>
        {
            public readonly object mutex;
            public readonly TimeSeries<T> timeSeries;

            public LockedTimeSeries(TimeSeries<T> timeSeries)
            {
                this.timeSeries = timeSeries;
                mutex = new object();
            }
        }

        /// <summary>
        /// Keys compare by default struct equality over all four fields: the same thread object,
        /// identical stack-trace text, equal ids and the same type. The trace text changes with the
        /// whole call path, so the same line reached from a different caller, or through a
        /// different overload, gets a separate series.
        /// </summary>
        public struct Key
        {
            public Thread thread;
            public string stackTrace;
            public object id;
            public Type type;
        }

        static (bool, TimeSeries<T>) TryGetTimeSeries<T>(Key key, int bufferSize)
        {
            var (success, timeSeries, _) = TryGetLockedTimeSeries<T>(key, bufferSize);
            return (success, timeSeries);
        }

        /// <summary>
        /// Finds or creates the series for the key. If another thread adds the key between the
        /// lookup and TryAdd, TryAdd fails and the loop retries, returning that thread's series, so
        /// one key never gets two series. bufferSize only matters when this call creates the
        /// series.
        /// </summary>
        static (bool, TimeSeries<T>, object) TryGetLockedTimeSeries<T>(Key key, int bufferSize)
        {
            while (true)
            {
                if (s_Series.TryGetValue(key, out var obj))
                {
                    if (obj is LockedTimeSeries<T> lockedTimeSeries)
                    {
                        return (true, lockedTimeSeries.timeSeries, lockedTimeSeries.mutex);
                    }
                    else
                    {
                        // This happens when the stored series was made for a different T, for
                        // example when a Key built for one type is passed to the Key overload of
                        // another type. The callers then return null.
                        Debug.LogError("Unexpected type mismatch.");
                        return (false, null, null);
                    }
                }
                else
                {
                    var timeSeries = new TimeSeries<T>(bufferSize);
                    var lockedTimeSeries = new LockedTimeSeries<T>(timeSeries);
                    if (!s_Series.TryAdd(key, lockedTimeSeries)) continue;
                    Debug.Log($"New time series. Type: {key.type.Name}. Id: {key.id}. Thread: {key.thread.Name}.");
                    return (true, timeSeries, lockedTimeSeries.mutex);
                }
            }
        }

        public static Key GetKey<T>(object id = null)
        {
            return new Key { thread = Thread.CurrentThread, stackTrace = Environment.StackTrace, id = id, type = typeof(T) };
        }

        /// <summary>
        /// These use the default of 1024 samples and local DateTime.Now. The out-key variants hand
        /// back the key, so later calls through the Key overload reach the same series from any
        /// call site and skip the stack walk in GetKey.
        /// </summary>
        public static TimeSeries<T> Data<T>(T data, object id = null)
        {
            return Data(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, DateTime.Now, id);
        }

        public static TimeSeries<T> Data<T>(T data, out Key key, object id = null)
        {
            return Data(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, DateTime.Now, out key, id);
        }

        public static TimeSeries<T> Data<T>(T data, DateTime time, object id = null)
        {
            return Data(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, time, id);
        }

        public static TimeSeries<T> Data<T>(T data, DateTime time, out Key key, object id = null)
        {
            return Data(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, time, out key, id);
        }

        public static TimeSeries<T> Data<T>(T data, int bufferSize, object id = null)
        {
            return Data(data, bufferSize, DateTime.Now, id);
        }

        public static TimeSeries<T> Data<T>(T data, int bufferSize, out Key key, object id = null)
        {
            return Data(data, bufferSize, DateTime.Now, out key, id);
        }

        public static TimeSeries<T> Data<T>(T data, int bufferSize, DateTime time, object id = null)
        {
            var key = GetKey<T>(id);
            return Data(data, bufferSize, time, key);
        }

        public static TimeSeries<T> Data<T>(T data, int bufferSize, DateTime time, out Key key, object id = null)
        {
            key = GetKey<T>(id);
            return Data(data, bufferSize, time, key);
        }

        /// <summary>
        /// Appends without taking the series mutex, and onRecordData runs on the calling thread.
        /// Returns null on a type mismatch.
        /// </summary>
        public static TimeSeries<T> Data<T>(T data, int bufferSize, DateTime time, Key key)
        {
            var (success, timeSeries) = TryGetTimeSeries<T>(key, bufferSize);
            if (success)
            {
                timeSeries.Record(data, time);
            }
            return timeSeries;
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, object id = null)
        {
            return ConcurrentData(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, DateTime.Now, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, out Key key, object id = null)
        {
            return ConcurrentData(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, DateTime.Now, out key, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, DateTime time, object id = null)
        {
            return ConcurrentData(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, time, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, DateTime time, out Key key, object id = null)
        {
            return ConcurrentData(data, TimeSeries<T>.DEFAULT_BUFFER_SIZE, time, out key, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, int bufferSize, object id = null)
        {
            return ConcurrentData(data, bufferSize, DateTime.Now, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, int bufferSize, out Key key, object id = null)
        {
            return ConcurrentData(data, bufferSize, DateTime.Now, out key, id);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, int bufferSize, DateTime time, object id = null)
        {
            var key = GetKey<T>(id);
            return ConcurrentData(data, bufferSize, time, key);
        }

        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, int bufferSize, DateTime time, out Key key, object id = null)
        {
            key = GetKey<T>(id);
            return ConcurrentData(data, bufferSize, time, key);
        }

        /// <summary>
        /// Appends while holding the series mutex, so onRecordData handlers run inside that lock.
        /// Returns (null, null) on a type mismatch.
        /// </summary>
        public static (TimeSeries<T>, object) ConcurrentData<T>(T data, int bufferSize, DateTime time, Key key)
        {
            var (success, timeSeries, mutex) = TryGetLockedTimeSeries<T>(key, bufferSize);
            if (success)
            {
                lock (mutex)
                {
                    timeSeries.Record(data, time);
                }
            }
            return (timeSeries, mutex);
        }
    }

    /// <summary>
    /// First() reads index 0 and Last() reads Peek(). duration, TrimTo and the plotting extensions
    /// all take index 0 as the earliest sample and Peek() as the latest.
    /// </summary>
    [Serializable]
    public class TimeSeries<T>
    {
        public const int DEFAULT_BUFFER_SIZE = 1024;

        [SerializeField]
        RingBuffer<Sample<T>> m_Samples = new RingBuffer<Sample<T>>(1024);

        public event Action onRecordData;

        public int count => m_Samples.count;

        public TimeSpan duration
        {
            get
            {
                // With samples at t = 2 s and t = 7 s, duration is 5 s. With fewer than two
                // samples there is no interval to measure.
                if (m_Samples.count <= 1) return TimeSpan.Zero;
                return m_Samples.Peek().time - m_Samples[0].time;
            }
        }

        public RingBuffer<Sample<T>> buffer => m_Samples;

        public TimeSeries()
        {
            m_Samples = new RingBuffer<Sample<T>>(DEFAULT_BUFFER_SIZE);
        }

        public TimeSeries(int bufferSize)
        {
            m_Samples = new RingBuffer<Sample<T>>(bufferSize);
        }

        public void Record(T value)
        {
            m_Samples.Push(new Sample<T> { time = DateTime.Now, value = value });
            onRecordData?.Invoke();
        }

        public void Record(T value, DateTime time)
        {
            m_Samples.Push(new Sample<T> { time = time, value = value });
            onRecordData?.Invoke();
        }

        public void TrimTo(DateTime time)
        {
            // Stops at the first sample that is not older than time, so it relies on samples being
            // in time order. An older sample sitting behind a newer one is kept.
            while (m_Samples.count > 0 && m_Samples[0].time < time) { m_Samples.Pop(); }
        }

        public Sample<T> Last()
        {
            return m_Samples.Peek();
        }

        public Sample<T> First()
        {
            return m_Samples[0];
        }

        public System.Collections.Generic.IEnumerable<Sample<T>> samples => m_Samples;
        public System.Collections.Generic.IEnumerable<Sample<T>> rawSamples => m_Samples.values;
    }
}
