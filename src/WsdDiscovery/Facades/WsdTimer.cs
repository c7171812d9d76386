using System;
using System.Timers;
using Ixvevo.WsdDiscovery.Interfaces;

namespace Ixvevo.WsdDiscovery.Facades
{
    /// <summary>
    /// Implementation for timer upon .Net Framework.
    /// Implements most popular variant with event handler.
    /// </summary>
    public sealed class WsdTimer : IWsdTimer
    {
        private Timer _timer;

        public event EventHandler<object> Tick;

        public object Tag { get; set; }

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public void Start()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }

            // AutoReset is false, so Tick fires once per Start. A zero or negative Interval makes
            // the Timer constructor throw.
            _timer = new Timer(Interval.TotalMilliseconds) { AutoReset = false };
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();

            IsEnabled = true;
        }

        /// <summary>
        /// Raised on a thread-pool thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped before Tick, so a handler may Start the timer again. Stop is safe to
            // repeat, because _timer is nulled after disposal.
            Stop();
            if (Tick != null)
            {
                Tick(this, null);
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            IsEnabled = false;
        }
    }
}
