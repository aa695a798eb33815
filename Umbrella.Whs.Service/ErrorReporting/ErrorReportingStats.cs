/*
 * Tracks error-report submission for status queries: it restores a persisted count of submitted
 * errors, subscribes to ErrorReportingSingleton's OnErrorSubmitted event, and starts submission
 * when the setting allows. The handler updates the count, a progress fraction and a submitting
 * flag, and saves the count to the States settings after each newly seen index, so the figure
 * survives restarts.
 */
using System;
using System.Runtime.CompilerServices;
using Umbrella.Whs.ErrorReporting;
using Umbrella.Whs.Service.ErrorReporting;

namespace Umbrella.Whs.Service.ErrorReporting
{
    public sealed class ErrorReportingStats
    {
        public static ErrorReportingStats Instance => _instance;

        public int SubmittedErrors { get; private set; }
        public bool IsSubmitting { get; private set; }
        public float SubmittingProgress { get; private set; }
        /// <summary>
        /// Asked of ErrorReportingSingleton on every read, so it is never cached here.
        /// </summary>
        public int UnsubmittedErrors => ErrorReportingSingleton.Instance.GetUnsubmittedErrorCount();

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ErrorReportingStats));
        /// <summary>
        /// Built by the type initializer on first use; if the constructor rethrows, later accesses
        /// to Instance fail with TypeInitializationException.
        /// </summary>
        private readonly static ErrorReportingStats _instance = new ErrorReportingStats();
        /// <summary>
        /// -1 means no error of the current run has been counted yet.
        /// </summary>
        private int _lastSubmittedErrorIndex = -1;

        private ErrorReportingStats()
        {
            if(_log.IsDebugEnabled)
                _log.Debug("Creating singleton");

            try
            {
                try
                {
                    SubmittedErrors = Properties.States.Default.SubmittedErrors;
                }
                catch
                {
                    _log.Warn("Failed to read SubmittedErrors state");
                    SubmittedErrors = 0;
                }

                IsSubmitting = false;
                SubmittingProgress = 1;

                // Subscribing before StartSubmittingErrors lets the handler see the first
                // notifications of a run.
                ErrorReportingSingleton.Instance.OnErrorSubmitted += OnErrorSubmitted;
                if(Properties.Settings.Default.EnableErrorReportsSubmission)
                    ErrorReportingSingleton.Instance.StartSubmittingErrors();
            }
            catch(Exception ex)
            {
                _log.Fatal("Failed to create singleton", ex);
                throw;
            }
        }

        private void OnErrorSubmitted(ErrorReportingSingleton.ErrorInfo error, int index, int totalErrorCount)
        {
            // An index of zero or less marks the start of a run. Progress and the last index reset
            // and nothing is counted.
            if(index <= 0)
            {
                IsSubmitting = true;
                SubmittingProgress = 0;
                _lastSubmittedErrorIndex = -1;
                return;
            }

            // A repeated index is not counted again, but the completion check below still runs for
            // it.
            if(_lastSubmittedErrorIndex != index)
            {
                SubmittedErrors++;
                _lastSubmittedErrorIndex = index;
                IsSubmitting = true;
                // Example: index 3 of 4 gives 0.75.
                SubmittingProgress = (float) index / totalErrorCount;

                Properties.States.Default.SubmittedErrors = SubmittedErrors;
                Properties.States.Default.Save();
            }

            if(index >= totalErrorCount)
            {
                IsSubmitting = false;
                SubmittingProgress = 1;
            }
        }
    }
}
