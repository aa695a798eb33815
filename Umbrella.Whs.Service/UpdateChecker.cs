/*
 * Checks for a newer product release once shortly after start, then on a fixed timer, and also on
 * demand. Each check asks the instances service for the latest version, keeps the result only when
 * its release id is above the running one, persists the check time, and shows or hides a Home
 * Server notification. Timer and manual checks share one lock, so they never run at once.
 */
using System;
using System.Threading;
using Instances.Contracts;
using Microsoft.HomeServer.SDK.Interop.v1;
using Umbrella.Whs.Properties;
using Umbrella.Whs.Service.Properties;

namespace Umbrella.Whs.Service
{
	public sealed class UpdateChecker
	{
		public static UpdateChecker Instance
		{
			get { return _instance; }
		}

		public DateTime LastCheck { get; private set; }
		public ReleaseInfo NewVersion { get; private set; }

		private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(UpdateChecker));
		private readonly static UpdateChecker _instance = new UpdateChecker();

		/// <summary>
		/// Held in a field so the timer stays referenced and keeps firing.
		/// </summary>
		private Timer _timer;
		private object _checkLock = new object();
		private WhsNotification _notification;

		private UpdateChecker()
		{
			if (_log.IsDebugEnabled)
				_log.Debug("Creating singleton");
			
			try
			{
				_notification = new WhsNotification(Constants.UpdateNotificationId)
				{
					Severity = WHS_Notification_Severity.WHS_INFO
				};

				try
				{
					LastCheck = Properties.States.Default.CheckUpdateLastCheck;
				}
				catch
				{
					_log.Warn("Failed to read CheckUpdateLastCheck state");
					LastCheck = DateTime.MinValue;
				}

				// First tick after one second, then every CheckUpdateIntervalMinutes; 60 minutes
				// gives 3,600,000 ms.
				_timer = new Timer(OnTick, null, 1000, 1000 * 60 * Properties.Settings.Default.CheckUpdateIntervalMinutes);
			}
			catch(Exception ex)
			{
				_log.Fatal("Failed to create singleton", ex);
				throw;
			}
		}

		/// <summary>
		/// Failures are logged and swallowed, since an exception escaping a thread-pool timer
		/// callback would end the process.
		/// </summary>
		private void OnTick(object state)
		{
			try
			{
				DoCheck();
			}
			catch(Exception ex)
			{
				_log.Warn("Failed to check for update", ex);
			}
		}

		public void DoCheckManually()
		{
			_log.Info("Checking for update manually...");

			try
			{
				DoCheck();
			}
			catch(Exception ex)
			{
				_log.Error("Failed to check for update manually", ex);
				// Unlike the timer path, the failure reaches the caller.
				throw;
			}
		}

		private void DoCheck()
		{
			lock(_checkLock)
			{
				try
				{
					if(_log.IsDebugEnabled)
					{
						_log.DebugFormat("Checking for update for {0} (#{1})...", UmbrellaVersion.Version,
										 UmbrellaVersion.VersionId); 
					}
					using (var client = new InstancesServiceClientFactory())
					{
						LatestVersionQuery q = new LatestVersionQuery
						                       	{
						                       		ProductId = UmbrellaVersion.ProductId,
						                       		CurrentVersionId = UmbrellaVersion.VersionId,
						                       		InstanceId = UmbrellaRegistry.GetInstanceId()
						                       	};
						ReleaseInfo ri = client.CreateChannel().GetLatestVersion(q);
						// Release 42 against running 40 keeps ri; 40 or lower clears NewVersion.
						NewVersion = ri.ReleaseId > UmbrellaVersion.VersionId ? ri : null;
					}
					// Reached only after a successful query, so a failed check leaves LastCheck
					// and the saved time unchanged.
					LastCheck = DateTime.Now;
				
					States.Default.CheckUpdateLastCheck = LastCheck;
					States.Default.Save();

					if (NewVersion == null)
					{
						_log.Info("No new update found");
						_notification.HideNotification();
					}
					else
					{
						_log.Info("Update found: " + NewVersion.VersionString);

						_notification.Title = string.Format(Properties.Resources.txtUpdateAvailableNotificationTitle, NewVersion.VersionString);
						_notification.Description = string.Format(Properties.Resources.txtUpdateAvailableNotificationDesc, NewVersion.VersionString);
						
						_notification.ShowNotification();
					}
				}
				catch (Exception ex)
				{
					_log.Error("Failed to check for update", ex);
					throw;
				}
			}
		}
	}
}
