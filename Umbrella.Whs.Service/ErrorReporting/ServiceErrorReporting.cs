/*
 * Keeps the same submission statistics as ErrorReportingStats with the same logic: the persisted
 * submitted count is restored, OnErrorSubmitted is handled, and submission starts if enabled.
 */
using System;
using Umbrella.Whs.ErrorReporting;

namespace Umbrella.Whs.Service.ErrorReporting
{
	public sealed class ServiceErrorReporting
	{
		private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ServiceErrorReporting));
		private readonly static ServiceErrorReporting _instance = new ServiceErrorReporting();
		private int _lastSubmittedErrorIndex = -1;

		public static ServiceErrorReporting Instance
		{
			get { return _instance; }
		}

		public int SubmittedErrors { get; private set; }

		public bool IsSubmitting { get; private set; }

		public float SubmittingProgress { get; private set; }

		public int UnsubmittedErrors { get { return ErrorReportingSingleton.Instance.GetUnsubmittedErrorCount(); } }

		private ServiceErrorReporting()
		{
			if (_log.IsDebugEnabled)
				_log.Debug("Creating singleton");

			try
			{
				try
				{
					// A failed read of the persisted state falls back to zero instead of failing
					// construction.
					SubmittedErrors = Properties.States.Default.SubmittedErrors;
				}
				catch
				{
					_log.Warn("Failed to read SubmittedErrors state");
					SubmittedErrors = 0;
				}

				IsSubmitting = false;
				SubmittingProgress = 1;

				ErrorReportingSingleton.Instance.OnErrorSubmitted += OnErrorSubmitted;
				if (Properties.Settings.Default.EnableErrorReportsSubmission)
					ErrorReportingSingleton.Instance.StartSubmittingErrors();

			}
			catch (Exception ex)
			{
				_log.Fatal("Failed to create singleton", ex);
				throw;
			}
		}

		private void OnErrorSubmitted(ErrorReportingSingleton.ErrorInfo error, int index, int totalErrorCount)
		{
			// Zero or less starts a run: progress resets to 0 and nothing is counted.
			if (index <= 0)
			{
				IsSubmitting = true;
				SubmittingProgress = 0;
				_lastSubmittedErrorIndex = -1;
				return;
			}

			if(_lastSubmittedErrorIndex != index)
			{
				SubmittedErrors++;
				_lastSubmittedErrorIndex = index;
				IsSubmitting = true;
				// Index 1 of 5 gives 0.2; once the index reaches the total, the check below sets
				// progress back to 1 and clears IsSubmitting.
				SubmittingProgress = (float) index/totalErrorCount;

				Properties.States.Default.SubmittedErrors = SubmittedErrors;
				// Saved on each new index, so the count read back in the constructor survives
				// restarts.
				Properties.States.Default.Save();
			}

			if (index >= totalErrorCount)
			{
				IsSubmitting = false;
				SubmittingProgress = 1;
			}
		}
	}
}
