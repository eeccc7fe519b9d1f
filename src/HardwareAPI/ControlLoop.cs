/*
 * Paces a loop thread and publishes its measured rate. After each pass the thread calls EndPass,
 * which counts the pass, recomputes the rate about once a second and waits for the next slot;
 * readers poll the count through Diff and the rate through actualFrequency.
 */
using System.Diagnostics;
using System.Threading;

namespace Valvalix.HardwareAPI
{
    /// <summary>
    /// Paces a device's loop at its target frequency and measures the frequency it reaches.
    /// </summary>
    sealed class ControlLoop : ILoop
    {
        private readonly Stopwatch m_Clock = Stopwatch.StartNew();
        private long m_Index;
        private double m_NextPass;
        private double m_WindowStart;
        private long m_WindowIndex;
        private double m_ActualFrequency;

        public double targetFrequency { get; }
        public double actualFrequency => Volatile.Read(ref m_ActualFrequency);

        public ControlLoop(double targetFrequency)
        {
            this.targetFrequency = targetFrequency;
        }

        /// <summary>
        /// Reports whether any pass ended since the caller's index, and updates that index; an
        /// index starting at 0 turns true after the first pass.
        /// </summary>
        public bool Diff(ref long index)
        {
            long current = Interlocked.Read(ref m_Index);
            if (index == current) return false;
            index = current;
            return true;
        }

        /// <summary>
        /// Ends a pass: counts it, then waits until the next pass is due.
        /// </summary>
        internal void EndPass(CancellationToken token)
        {
            long index = Interlocked.Increment(ref m_Index);
            double now = m_Clock.Elapsed.TotalSeconds;
            if (now - m_WindowStart >= 1)
            {
                // For example, 1000 passes in 1.002 s gives about 998 Hz.
                Volatile.Write(ref m_ActualFrequency, (index - m_WindowIndex) / (now - m_WindowStart));
                m_WindowStart = now;
                m_WindowIndex = index;
            }
            double period = 1 / targetFrequency;
            // When the loop is more than one period late, it restarts from now instead of running
            // catch-up passes back to back.
            m_NextPass = now - m_NextPass > period ? now + period : m_NextPass + period;
            while (!token.IsCancellationRequested)
            {
                double remaining = m_NextPass - m_Clock.Elapsed.TotalSeconds;
                if (remaining <= 0) break;
                // Sleeps while more than 2 ms remain, then spins for accuracy.
                if (remaining > 0.002) Thread.Sleep(1);
                else Thread.SpinWait(100);
            }
        }
    }
}
