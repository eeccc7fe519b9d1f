namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// A response that may come under one of several header codes; the handlers that fill it
    /// set <see cref="received"/> and <see cref="headerCode"/> under <see cref="mutex"/>.
    /// </summary>
    public abstract class VariegatedResponse
    {
        public readonly object mutex = new object();
        public bool received;
        public byte headerCode;

        public virtual void Reset()
        {
            lock (mutex)
            {
                received = false;
                headerCode = 0;
            }
        }
    }
}
