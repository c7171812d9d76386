namespace Ixvevo.WsdDiscovery.Interfaces
{
    using System;

    /// <summary>
    /// A timer that raises Tick once, Interval after Start.
    /// </summary>
    public interface IWsdTimer
    {
        /// <summary>
        /// Raised when the interval has passed.
        /// </summary>
        event EventHandler<object> Tick;

        /// <summary>
        /// Gets or sets any object the caller wants to keep with the timer.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Gets or sets the time from Start to Tick.
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// Gets a value indicating whether the timer is running.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Starts (or restarts) the timer.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void Stop();
    }
}
