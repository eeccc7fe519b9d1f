/*
 * Runs actions on background tasks and keeps each live task in a concurrent map together with the
 * cancellation source that stops it. Run registers the task, hooks Application.quitting to cancel
 * it, and removes both the entry and the hook once the task ends. CancelAll cancels every tracked
 * source and can block on them up to a timeout; OnApplicationQuit and OnDestroy both call it with
 * the inspector settings. Wait is a helper for task bodies that spins until a time span passes and
 * throws as soon as the token is cancelled.
 */
using UnityEngine;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Valvalix.DeviceDashboard
{
    public class AsyncBehaviour : MonoBehaviour
    {
        [Header("Thread Cleanup")]
        public bool waitForTasksToComplete;
        public int millisecondsTimeout = 1000;

        private object m_TasksMutex = new object();
        private readonly ConcurrentDictionary<Task, (CancellationTokenSource source, CancellationToken token)>
            m_Tasks = new ConcurrentDictionary<Task, (CancellationTokenSource cancellationToken, CancellationToken token)>();

        public int taskCount => m_Tasks.Count;

        protected void Wait(TimeSpan timeout, CancellationToken token)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                while (stopwatch.Elapsed < timeout)
                {
                    token.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        protected void Wait(int millisecondsTimeout, CancellationToken token)
        {
            Wait(TimeSpan.FromMilliseconds(millisecondsTimeout), token);
        }

        protected Task Run(
            Action action,
            (CancellationTokenSource source, CancellationToken token) cancellation = default)
        {
            return Run(token => action(), cancellation);
        }

        protected Task Run(
            Action<CancellationToken> action,
            (CancellationTokenSource source, CancellationToken token) cancellation = default)
        {
            lock (m_TasksMutex)
            {
                // A missing source or a default token makes a fresh source, which replaces both
                // parts of the tuple.
                if (cancellation.source == null || cancellation.token == default)
                {
                    cancellation.source = new CancellationTokenSource();
                    cancellation.token = cancellation.source.Token;
                }

                Action handleQuitting = () => cancellation.source.Cancel();

                Application.quitting += handleQuitting;
                // The task is created unstarted so that it is in the map and has its cleanup
                // continuation before any of its code runs.
                Task task = new Task(() => action(cancellation.token), cancellation.token);
                m_Tasks[task] = cancellation;
                // The continuation runs however the task ends, so the quitting handler and the map
                // entry are released after success, fault or cancellation.
                task.ContinueWith(completed =>
                {
                    Application.quitting -= handleQuitting;
                    m_Tasks.TryRemove(task, out _);
                });
                task.Start();
                return task;
            }
        }

        public void CancelAll(
            bool wait = false,
            int millisecondsTimeout = 1000)
        {
            lock (m_TasksMutex)
            {
                foreach (var item in m_Tasks.Values)
                {
                    item.source.Cancel();
                }

                if (wait)
                {
                    // Waits on a snapshot of the current keys; Task.WaitAll throws
                    // AggregateException if any of them faulted or was cancelled.
                    Task.WaitAll(m_Tasks.Keys.ToArray(), millisecondsTimeout);
                }
            }

        }

        private void OnApplicationQuit()
        {
            CancelAll(waitForTasksToComplete, millisecondsTimeout);
        }

        private void OnDestroy()
        {
            CancelAll(waitForTasksToComplete, millisecondsTimeout);
        }
    }
}
