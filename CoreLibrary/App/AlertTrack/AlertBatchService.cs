/*
 * Collects alert items posted from any thread and, on each background pass, chooses one of them to
 * be the alert on screen. Callers add items with BatchAlert into a pending list guarded by
 * _alertListLock. ProcessWork drains that list through PopAlerts and folds the batch through
 * DetermineShouldShow, starting from the alert that is still visible. If a different item wins,
 * the old alert is hidden before the winner is shown. Only ProcessWork and GetCurrent read or
 * write _current, which carries the chosen item from one pass to the next.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.Utils;
using System.Linq;
using CoreLibrary.App.Logging;

namespace CoreLibrary.App.AlertTrack
{
    public class AlertBatchService : BackgroundService
    {
        public override string ServiceName
        {
            get { return "BaseAlertService"; }
        }

        public override int SleepTime
        {
            get { return 1; }
        }

        private List<AlertTrackItem> _items;
        private AlertTrackItem _current;
        /// <summary>
        /// Guards _items for both BatchAlert overloads and for PopAlerts, so adds never interleave
        /// with the copy-and-clear.
        /// </summary>
        private object _alertListLock = new object();

        public AlertBatchService()
            : base()
        {
            _items = new List<AlertTrackItem>();
        }

        protected override void ServiceWorkStarted()
        {

        }


        /// <summary>
        /// An empty batch changes nothing, even if the current alert was dismissed elsewhere;
        /// _current keeps that stale reference until a later batch brings a new item.
        /// </summary>
        protected override void ProcessWork()
        {
            try
            {
                List<AlertTrackItem> items = PopAlerts();
                AlertTrackItem current = GetCurrent();
                // The fold starts from the visible current item so that a displayed non-System
                // alert can hold off incoming System alerts. Example: current is a non-System
                // alert and the batch is [System A, non-System B]. A is rejected, B then replaces
                // current, and B is shown.
                AlertTrackItem newCandidate = current;

                bool hasNewItem = items.Count > 0;

                foreach (AlertTrackItem item in items)
                {
                    newCandidate = DetermineShouldShow(newCandidate, item);
                }

                // Show new alert
                if (hasNewItem)
                {
                    if (current != null)
                    {
                        // Items are compared by their per-instance GUID, so the same native alert
                        // wrapped in two AlertTrackItems counts as a change.
                        if (!current.Id.Equals(newCandidate.Id))
                        {
                            if (current.Alert.IsDisplayed())
                            {
                                current.Alert.HideAlertTrack();
                            }
                        }
                    }

                    // When the fold kept the current item, it is reassigned unchanged and the show
                    // call below is skipped because the alert is already displayed.
                    _current = newCandidate;

                    if (_current != null && !_current.Alert.IsDisplayed())
                    {
                        _current.Alert.ShowAlertTrack();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so one bad batch does not stop later passes.
                // The drained items of the failed batch are not requeued.
                EventLogger.AppError("Alert batch failed", e);
            }
        }

        protected override bool HasMoreWork()
        {
            return false;
        }

        /// <summary>
        /// Return null if there current alert is not displayed anymore;
        /// </summary>
        private AlertTrackItem GetCurrent()
        {
            if (_current == null)
            {
                return null;
            }

            if (!_current.Alert.IsDisplayed())
            {
                return null;
            }

            return _current;
        }

        /// <summary>
        /// Returns the item that should be on screen after item arrives. A non-System current keeps
        /// its place against a System item. In every other case the newer item wins: when there is
        /// no current, when current is System, or when item is not System.
        /// </summary>
        private AlertTrackItem DetermineShouldShow(AlertTrackItem current, AlertTrackItem item)
        {
            if (current != null && current.TrackType != AlertTrackType.System)
            {
                if (item.TrackType == AlertTrackType.System)
                {
                    return current;
                }
            }


            return item;
        }

        /// <summary>
        /// Copies and clears under one lock, so an item added during a pass lands in the next pass
        /// and is neither lost nor processed twice.
        /// </summary>
        private List<AlertTrackItem> PopAlerts()
        {
            List<AlertTrackItem> trackItems;
            
            lock (_alertListLock)
            {
                trackItems = _items.ToList();
                _items.Clear();
            }
            
            return trackItems;
        }

        public void BatchAlert(AlertTrackItem item)
        {
            lock (_alertListLock)
            {
                _items.Add(item);
            }
        }

        /// <summary>
        /// Adds the whole list under a single lock, so a pass sees either all of these items or
        /// none of them.
        /// </summary>
        public void BatchAlert(List<AlertTrackItem> items)
        {
            lock (_alertListLock)
            {
                foreach (AlertTrackItem item in items)
                {
                    _items.Add(item);
                }
            }
        }
    }
}
