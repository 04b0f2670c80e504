// Stand-in for Awesome.Worker.Base (not served by any registry here): a named background worker
// that calls Elapsed once per interval.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// Calls <see cref="Elapsed"/> every interval on a pool thread. The next tick is scheduled only
    /// after the previous one has returned, so ticks never overlap. An exception from a tick is
    /// logged and the worker goes on. Dispose stops it.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _interval;
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private Timer _timer;
        private bool _disposed;

        protected BaseWorker(string name, TimeSpan interval, bool isRun = true, ILogger logger = null)
        {
            _name = name;
            _interval = interval;
            _logger = logger;
            if (isRun)
            {
                Start();
            }
        }

        private ILogger Logger => _logger ?? Log.Logger;

        public abstract void Elapsed();

        /// <summary>Starts ticking (the constructor does this when isRun is true).</summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_disposed || _timer != null)
                {
                    return;
                }
                _timer = new Timer(Tick, null, _interval, Timeout.InfiniteTimeSpan);
            }
        }

        private void Tick(object state)
        {
            try
            {
                Elapsed();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Worker {WorkerName} failed: {ErrorMessage}", _name, exception.Message);
            }

            lock (_lock)
            {
                if (!_disposed)
                {
                    _timer?.Change(_interval, Timeout.InfiniteTimeSpan);
                }
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
