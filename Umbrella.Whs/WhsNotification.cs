/*
 * Shows, updates and removes one notification in the Windows Home Server console through a WHSInfo
 * COM object that all instances share and that the first constructor call creates. Each instance
 * keeps its id and a shown flag: ShowNotification adds the notification, HideNotification removes
 * it, and UpdateNotification sends the current title, description and severity again. An optional
 * one-shot timer hides the notification after a given time. COM errors from the add and remove
 * calls are swallowed, so the flag follows the calls made, not what the server accepted.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

using log4net;

using Microsoft.HomeServer.SDK.Interop.v1;

namespace Umbrella.Whs
{
    public class WhsNotification
    {
        static readonly object _infoCreateLock = new object();
        /// <summary>
        /// Shared by every instance and initialised once with the application name before first
        /// use.
        /// </summary>
        static WHSInfo _info;
        static readonly ILog _log = LogManager.GetLogger(typeof(WhsNotification));

        string _id;
        Timer _timer;
        /// <summary>
        /// Set after any add attempt and cleared after any remove attempt, so repeated show or hide
        /// calls do nothing.
        /// </summary>
        bool _isShown;

        public string Id { get { return _id; } }
        public bool IsShown { get { return _isShown; } }

        public WHS_Notification_Severity Severity { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Timeout.Infinite is -1, and a period of -1 ms tells Timer not to repeat, so the timer
        /// fires once.
        /// </summary>
        readonly static TimeSpan TimerInfinite = new TimeSpan(0, 0, 0, 0, Timeout.Infinite);

        public void UpdateNotification()
        {
            if (!_isShown)
            {
                ShowNotification();
            }
            else
            {
                try
                {
                    // Adding again with the same id replaces the shown text and severity; a null
                    // title or description is sent as an empty string.
                    _info.AddNotification(_id, Severity, Title ?? String.Empty, Description ?? String.Empty,
                                          String.Empty, String.Empty, String.Empty);
                }
                // HACK: Suppress COMException due to error in WHS.
                catch (COMException)
                {
                    // Suppress
                }
            }
        }

        public void ShowNotification()
        {
            if (_isShown) return;

            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("Start showing notification {3}: [{2}] {0}: {1}", Title, Description, Severity, Id);
            }

            try
            {
                // HACK: Suppress COMException due to error in WHS.
                try
                {
                    _info.AddNotification(_id, Severity, Title ?? String.Empty, Description ?? string.Empty, String.Empty, String.Empty, String.Empty);
                }
                catch (COMException)
                {
                    // Suppress
                }
            }
            finally
            {
                // In finally, so the flag is set even when AddNotification throws something other
                // than COMException.
                _isShown = true;
            }
        }

        public void ShowNotification(TimeSpan timeToShow)
        {
            try
            {
                if (_timer == null)
                {
                    // The callback runs on a thread-pool thread, so HideNotification can run at
                    // the same time as calls from the caller's thread.
                    _timer = new Timer(s => HideNotification(), null, timeToShow, TimerInfinite);
                }
                else
                {
                    // Restarts the countdown: calling with 10 seconds after 7 have passed hides it
                    // 10 seconds from now, not 3.
                    _timer.Change(timeToShow, TimerInfinite);
                }

                ShowNotification();
            }
            catch (Exception ex)
            {
                _log.Error("Failed to show notification", ex);
                throw;
            }
        }

        public void HideNotification()
        {
            if (!_isShown) return;

            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("Stop showing notification {3}: [{2}] {0}: {1}", Title, Description, Severity, Id);
            }

            try
            {
                // HACK: Suppress COMException due to error in WHS.
                try
                {
                    _info.RemoveNotification(_id);
                }
                catch (COMException)
                {
                    // Suppress
                }
            }
            finally
            {
                _isShown = false;
            }
        }

        /// <summary>
        /// The default id is a new GUID in "N" format, which is 32 hex digits with no hyphens.
        /// </summary>
        public WhsNotification() : this(Guid.NewGuid().ToString("N"))
        { }

        public WhsNotification(string id)
        {
            if (String.IsNullOrEmpty(id)) throw new ArgumentException("null or empty", "id");

            _id = id;
            Severity = WHS_Notification_Severity.WHSNotifySevMin;

            if (_info == null)
            {
                lock (_infoCreateLock)
                {
                    // The second check inside the lock stops two threads that both saw null from
                    // each creating and initialising an object.
                    if (_info == null)
                    {
                        _info = new WHSInfoClass();
                        _info.Init(Properties.Constants.ApplicationName);
                    }
                }
            }
        }
    }
}
