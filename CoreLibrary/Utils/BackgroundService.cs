/*
 * Runs a subclass's work loop on a BackgroundWorker thread. ServiceWorkStarted runs once, then
 * ProcessWork repeats, with a sleep of up to SleepTime seconds whenever HasMoreWork reports
 * nothing left. A volatile quit flag ends the loop. One event wakes the sleep early; a second is
 * set when the loop exits, and StopAndWaitService blocks on it.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace CoreLibrary.Utils
{
    public abstract class BackgroundService
    {
        readonly BackgroundWorker _worker;
        /// <summary>
        /// Auto-reset: a Set made while ProcessWork runs stays signalled, so the next wait returns
        /// at once and no wakeup is lost.
        /// </summary>
        readonly AutoResetEvent _resetEvent;
        readonly AutoResetEvent _processEndEvent;
        protected volatile Object _lock = new Object();
        private volatile bool _quit;

        // Properties
        public abstract String ServiceName { get; }
        public abstract int SleepTime { get; }

        // Methods
        protected abstract void ServiceWorkStarted();
        protected abstract void ProcessWork();
        protected abstract bool HasMoreWork();

        public BackgroundService()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += ServiceWork;

            //Stopped service
            _worker.RunWorkerCompleted += delegate {
                CoreLibrary.App.Logging.ConsoleLogger.LifeCycle(this, "Service stopped");
            };

            _resetEvent = new AutoResetEvent(false);
            _processEndEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// If the worker is still busy, for example its loop has not yet seen a stop, only the quit
        /// flag is cleared and the same loop keeps running.
        /// </summary>
        public void StartService()
        {
            lock (_lock)
            {
                _quit = false;
                if (!_worker.IsBusy)
                {
                    // Clears an end signal left by the previous run, so a later StopAndWaitService
                    // does not return early.
                    _processEndEvent.Reset();
                    _worker.RunWorkerAsync();
                    CoreLibrary.App.Logging.ConsoleLogger.LifeCycle(this, "Service started");
                }
            }
        }

        public void StopService()
        {
            lock (_lock)
            {
                _quit = true;
                _resetEvent.Set();
            }
        }

        /// <summary>
        /// Holds the lock while waiting, so a StartService call blocks until the loop has ended.
        /// </summary>
        public void StopAndWaitService()
        {
            lock (_lock)
            {
                _quit = true;
                _resetEvent.Set();
                if (_worker.IsBusy)
                {
                    _processEndEvent.WaitOne();
                }
            }
        }


        /// <summary>
        /// Reads only the quit flag, not whether the worker thread is active.
        /// </summary>
        public bool IsServiceRunning()
        {
            return !_quit;
        }

        protected void WakeupService()
        {
            _resetEvent.Set();
        }

        private void ServiceWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                ServiceWorkStarted();

                while (!_quit)
                {
                    ProcessWork();

                    if (!HasMoreWork())
                    {
                        _resetEvent.WaitOne(TimeSpan.FromSeconds(SleepTime));
                    }
                }
            }
            finally
            {
                // Set even when an abstract method throws, so a waiting StopAndWaitService is
                // released.
                _processEndEvent.Set();
            }
        }
    }
}
