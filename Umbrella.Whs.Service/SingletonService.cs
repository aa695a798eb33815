/*
 * Serves the ISingletonService operations by forwarding to UpdateChecker, the Settings store,
 * ErrorReportingSingleton and ErrorReportingStats. Most methods log a failure and rethrow it, so
 * callers still get the exception.
 */
using System;
using System.Runtime.CompilerServices;
using Umbrella.Whs.Properties;
using Umbrella.Whs.Service.ErrorReporting;
using Umbrella.Whs.SingletonService;

namespace Umbrella.Whs.Service
{
	public class SingletonService : ISingletonService
	{
		private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SingletonService));

		#region ISingletonService Members
		public void Idle()
		{
			_log.Info("Idle.");
		}

		public DateTime GetLastUpdateCheck()
		{
			try
			{
				return UpdateChecker.Instance.LastCheck;
			}
			catch(Exception ex)
			{
				_log.Error("GetLastUpdateCheck() failed", ex);
				throw;
			}
		}

		public Instances.Contracts.ReleaseInfo GetNewerVersion()
		{
			try
			{
				// Null when no check has yet found a newer release, or when the latest check found
				// none.
				return UpdateChecker.Instance.NewVersion;
			}
			catch(Exception ex)
			{
				_log.Error("GetNewerVersion() failed", ex);
				throw;
			}
		}

		public Instances.Contracts.ReleaseInfo CheckNewerVersionNow()
		{
			try
			{
				var c = UpdateChecker.Instance;
				// Runs a full check, waiting for any timer check in progress, before NewVersion is
				// read.
				c.DoCheckManually();
				return c.NewVersion;
			}
			catch(Exception ex)
			{
				_log.Error("CheckNewerVersionNow() failed", ex);
				throw;
			}
		}

		public bool IsErrorReportsSubmissionEnabled()
		{
			try
			{
				return Properties.Settings.Default.EnableErrorReportsSubmission;
			}
			catch(Exception ex)
			{
				_log.Error("IsErrorReportsSubmissionEnabled() failed", ex);
				throw;
			}
		}

		public void SetErrorReportsSubmissionEnabled(bool enable)
		{
			SetErrorReportsSubmissionEnabled(enable, true);
		}

		/// <summary>
		/// With save false the value changes only in memory, which lets SetAllSettings write every
		/// setting with one Save. Either way, submission is started or stopped at once.
		/// </summary>
		public void SetErrorReportsSubmissionEnabled(bool enable, bool save)
		{
			try
			{
				Properties.Settings.Default.EnableErrorReportsSubmission = enable;
				if(save)
					Properties.Settings.Default.Save();

				if(enable)
					Umbrella.Whs.ErrorReporting.ErrorReportingSingleton.Instance.StartSubmittingErrors();
				else
					Umbrella.Whs.ErrorReporting.ErrorReportingSingleton.Instance.StopSubmittingErrors(true);
			}
			catch(Exception ex)
			{
				_log.Error("SetErrorReportsSubmissionEnabled() failed", ex);
				throw;
			}
		}

		public ErrorReportingStatus GetErrorReportingStatus()
		{
			try
			{
				// The first access constructs ErrorReportingStats, which subscribes to submission
				// events and may start submitting.
				var s = ErrorReportingStats.Instance;
				// The four values are read one at a time, not as one snapshot, so they can come
				// from different moments of a run.
				return new ErrorReportingStatus
					       {
						       IsSubmitting = s.IsSubmitting,
						       Progress = s.SubmittingProgress,
						       Submitted = s.SubmittedErrors,
						       Unsubmitted = s.UnsubmittedErrors
					       };
			}
			catch(Exception ex)
			{
				_log.Error("GetErrorReportingStatus() failed", ex);
				throw;
			}
		}

		public SettingsAll GetAllSettings()
		{
			try
			{
				return new SettingsAll
				       	{
							ErrorReportsSubmissionEnabled = IsErrorReportsSubmissionEnabled()
				       	};
			}
			catch(Exception ex)
			{
				_log.Error("SetErrorReportsSubmissionEnabled() failed", ex);
				throw;
			}
		}

		public void SetAllSettings(SettingsAll s)
		{
			try
			{
				// Saving is deferred here and done once on the next line.
				SetErrorReportsSubmissionEnabled(s.ErrorReportsSubmissionEnabled, false);
				Properties.Settings.Default.Save();
			}
			catch(Exception ex)
			{
				_log.Error("SetAllSettings() failed", ex);
				throw;
			}
		}
		#endregion
	}
}
