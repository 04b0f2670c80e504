/*
 * Shows a waiting-for-payment state and polls a payment check until payment is confirmed or the
 * user cancels, then calls the matching callback. The full constructor starts polling at once
 * through a Polly policy that repeats ExecuteAsync every two seconds while neither flag is set.
 * ExecuteAsync runs the check on the thread pool, while Cancel can run at the same time from the
 * UI. Both paths set _paid and _canceled under _sync, so only one of them wins.
 */
using Plugin.Ixtano.App.Wpf.Base;
using Polly;
using Polly.Retry;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Ixtano.App.Wpf.Models
{
    internal class WaitPayModel : BaseModel
    {
        #region Properties

        public string Title { get; }

        public string Description { get; }

        private WaitPayResultType _payResult;

        public WaitPayResultType PayResult
        {
            get { return _payResult; }

            set
            {
                if (_payResult != value)
                {
                    _payResult = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Fields

        private readonly Action _onPaid;
        private readonly Action _onCancel;
        private readonly Func<bool> _checkPay;
        private readonly AsyncRetryPolicy<bool> _retryPolicy;
        private readonly object _sync = new object();
        /// <summary>
        /// Marked volatile because the retry predicate and Cancel's first test read these flags
        /// outside the lock.
        /// </summary>
        private volatile bool _canceled = false;
        private volatile bool _paid = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Has no callbacks and starts no polling; only the full constructor starts the policy.
        /// </summary>
        public WaitPayModel() { }

        public WaitPayModel(string title, string description, Action onPaid, Action onCancel, Func<bool> checkPay)
        {
            Title = title;
            Description = description;

            _onPaid = onPaid;
            _onCancel = onCancel;
            _checkPay = checkPay;

            // The predicate ignores the check result and looks only at the flags. Polling
            // therefore stops once either flag is set, including by a Cancel during a check. There
            // is no attempt limit, and the wait is always two seconds.
            _retryPolicy = Policy
                .HandleResult<bool>(paid =>
                {
                    return (_canceled || _paid) == false;
                })
                .WaitAndRetryForeverAsync(item =>
                {
                    return TimeSpan.FromSeconds(2);
                });

            // The returned task is not awaited, so the constructor returns while the first check
            // is still running.
            _retryPolicy.ExecuteAsync(ExecuteAsync);
        }

        #endregion Constructors

        #region Handlers

        public Task<bool> ExecuteAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    // An exception from checkPay is logged and counted as not paid, so polling
                    // continues. A cancel that came first wins, so onPaid never runs after
                    // onCancel.
                    var paid = _checkPay.Invoke();
                    lock (_sync)
                    {
                        _paid = paid && !_canceled;
                    }

                    if (_paid)
                    {
                        PayResult = WaitPayResultType.Paid;
                        // The one-second pause lets the Paid state show before onPaid runs.
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        _onPaid?.Invoke();
                    }

                    return _paid;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                    return false;
                }
            });
        }

        public void Cancel()
        {
            // Ignored once paid or already cancelled, so onCancel runs at most once per instance
            // and never after onPaid.
            if ((_canceled || _paid) == false)
            {
                lock (_sync)
                {
                    if (_canceled || _paid) return;
                    _canceled = true;
                }

                Task.Run(() =>
                {
                    PayResult = WaitPayResultType.Canceled;
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    _onCancel?.Invoke();
                });
            }
        }

        public bool CanCancel()
        {
            return true;
        }

        #endregion Handlers

        #region Sources

        public enum WaitPayResultType
        {
            None,
            Paid,
            Canceled
        }

        #endregion Sources
    }
}
