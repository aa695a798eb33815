using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Umbrella.Whs
{
	/// <summary>
	/// Wraps a named kernel mutex in the Global namespace so every session and user on the machine
	/// shares one lock for a given Guid.
	/// </summary>
	public sealed class GlobalMutex : IDisposable
	{
		private static readonly MutexSecurity _security;
		/// <summary>
		/// Everyone may wait on, take and release the mutex but is denied changing its permissions,
		/// so no user can lock others out by rewriting the ACL.
		/// </summary>
		static GlobalMutex()
		{
			SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			MutexSecurity msec = new MutexSecurity();
			MutexAccessRule rule = new MutexAccessRule(sid, MutexRights.TakeOwnership | MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow);
			msec.AddAccessRule(rule);
			rule = new MutexAccessRule(sid, MutexRights.ChangePermissions, AccessControlType.Deny);
			msec.AddAccessRule(rule);
			_security = msec;
		}

		public GlobalMutex(Guid id)
		{
			// "N" format gives 32 hex digits without dashes, so each Guid maps to exactly one
			// name.
			string mid = "Global\\" + id.ToString("N");
			try
			{
				// Modify is the right that ReleaseMutex needs.
				_mutex = Mutex.OpenExisting(mid, MutexRights.TakeOwnership | MutexRights.Synchronize | MutexRights.Modify);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				bool first;
				// Created without initial ownership; only a lock block holds the mutex.
				_mutex = new Mutex(false, mid, out first, _security);
			}
		}

		public ForceLockUsing ForceLock { get { return new ForceLockUsing(this); } }

		public class ForceLockUsing : ILockUsing
		{
			public bool IsLocked { get { return _isLocked; } }
			private bool _isLocked = false;

			private GlobalMutex _gm;
			internal ForceLockUsing(GlobalMutex gm)
			{
				if (gm == null) throw new ArgumentNullException("gm");
				_gm = gm;
				// Blocks with no timeout until the mutex is free.
				_gm._mutex.WaitOne();
				_isLocked = true;
			}
			public void Dispose()
			{
				if (_gm != null) _gm._mutex.ReleaseMutex();
				_isLocked = false;
			}
		}

		public TryLockUsing TryLock(TimeSpan tryFor) { return new TryLockUsing(this, tryFor); }
		/// <summary>
		/// One millisecond is 10000 ticks, so 250 becomes 2,500,000 ticks.
		/// </summary>
		public TryLockUsing TryLock(int tryForMilliSeconds) { return new TryLockUsing(this, new TimeSpan(TimeSpan.TicksPerMillisecond * tryForMilliSeconds)); }

		public class TryLockUsing : ILockUsing
		{
			private GlobalMutex _gm;
			private bool _isLocked;

			public bool IsLocked { get { return _isLocked; } }

			internal TryLockUsing(GlobalMutex gm, TimeSpan time)
			{
				if (gm == null) throw new ArgumentNullException("gm");
				_gm = gm;
				_isLocked = _gm._mutex.WaitOne(time);
			}

			public void Dispose()
			{
				// Releases only if the wait succeeded; the mutex was never owned after a timeout.
				if (_gm != null && _isLocked) _gm._mutex.ReleaseMutex();
				_isLocked = false;
			}
		}

		public interface ILockUsing : IDisposable
		{
			bool IsLocked { get; }
		}

		private Mutex _mutex;
		public void Dispose()
		{
			if (_mutex != null)
			{
				try
				{
					// Releases one level of ownership held by this thread; throws if the thread
					// does not own it.
					_mutex.ReleaseMutex();
				}
				catch (ApplicationException) // maybe mutex haven't been aquired by this process
				{ }
				_mutex.Close();
			}
		}
	}
}
