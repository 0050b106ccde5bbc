using System;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// 波形上选中的时间。
    /// </summary>
    public class TimeEventArgs : EventArgs
    {
        public TimeEventArgs(TimeSpan timeSpan)
        {
            // Set only here; the private setter keeps it read-only for handlers.
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }
}
