/*
 * Collects errors from exceptions and log4net events, drops those whose hash is in a cache of
 * recently persisted hashes, writes the rest as one XML file per hash, and later sends those files
 * to a service and deletes them. Background threads form a pipeline: AddException and
 * AddLoggingEvent enqueue onto _unsavedErrors, the filter thread moves entries whose hash isn't
 * cached onto _filteredErrors, and the persist thread caches each hash and writes its file. The
 * submit thread runs only after StartSubmittingErrors; it reads, sends and deletes files. The
 * process-exit and unhandled-exception handlers set the stop flag and then call filter and persist
 * on their own thread, and once the flag is set, submitting can't be restarted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ErrorReportingWCF = Instances.Contracts.ErrorInfo;
using System.Xml;
using System.Xml.Serialization;
using Umbrella.Whs.Properties;
using Instances.Contracts;
using System.ServiceModel;
using System.Diagnostics;
using log4net;
using log4net.Core;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;

namespace Umbrella.Whs.ErrorReporting
{
	public sealed class ErrorReportingSingleton
	{
		/// <summary>
		/// error is null on the first call of a pass, which only reports the total; later calls
		/// pass the sent error, an index counting successful sends from 1, and the number of files
		/// found when the pass began.
		/// </summary>
		public delegate void OnErrorSubmittedDelegate(ErrorInfo error, int index, int totalErrorCount);
		public event OnErrorSubmittedDelegate OnErrorSubmitted;

		/// <summary>
		/// Counts the XML files waiting in the directory; a file is deleted only after it has been
		/// sent.
		/// </summary>
		public int GetUnsubmittedErrorCount() { return _baseDir.GetFiles("*.xml").Length; }

		/// <summary>
		/// Both Add methods drop new errors with a warning once _unsavedErrors holds this many;
		/// _filteredErrors has no such limit.
		/// </summary>
		public const int MaxEnqueueCount = 1000;
		/// <summary>
		/// After each newly written file, hashes are removed from the front of the cache until it
		/// holds at most this many, so filtering only catches recent hashes.
		/// </summary>
		public const int PersistedErrorHashCacheSize = 100;

		private readonly ILog _log = LogManager.GetLogger("ErrorReporting");

		public static readonly string ErrorReportingBaseDirPath =
		Constants.ApplicationFolderDuplicatedPath + "/Errors/";
		private readonly DirectoryInfo _baseDir = new DirectoryInfo(ErrorReportingBaseDirPath);

		// The queues are filled and emptied by different threads; the hash cache is read by the
		// filter thread and changed by the persist thread under a lock on itself.
		private ConcurrentQueue<ErrorInfo> _unsavedErrors = new ConcurrentQueue<ErrorInfo>();
		private ConcurrentQueue<ErrorInfo> _filteredErrors = new ConcurrentQueue<ErrorInfo>();
		/// <summary>
		/// Add doesn't check for duplicates, so one hash can appear more than once and take several
		/// of the 100 places.
		/// </summary>
		private StringCollection _persistedErrorHashCache = new StringCollection();

		private Thread _filterThread;
		private Thread _persistThread;
		private Thread _submitThread;
		/// <summary>
		/// Volatile so the loops on the worker threads see a change made by another thread without
		/// locking.
		/// </summary>
		private volatile bool _stopAllThreads = false;
		private volatile bool _stopSubmittingErrors = false;

		private readonly XmlSerializer _errorInfoXs = new XmlSerializer(typeof(ErrorInfo));

		/// <summary>
		/// The static initializer runs the constructor once, which creates the directory and starts
		/// the filter and persist threads but not the submit thread.
		/// </summary>
		private static readonly ErrorReportingSingleton _instance = new ErrorReportingSingleton();
		public static ErrorReportingSingleton Instance { get { return _instance; } }

		private ErrorReportingSingleton()
		{
			// Created before the threads start, so the file writes and GetFiles calls find the
			// directory.
			if (!_baseDir.Exists) _baseDir.Create();

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

			// Background threads don't keep the process alive at exit.
			_filterThread = new Thread(ThreadStartFilterErrors)
			{
				IsBackground = true,
				Priority = ThreadPriority.Normal
			};
			_filterThread.Start();

			_persistThread = new Thread(ThreadStartPersistErrors)
			{
				IsBackground = true,
				Priority = ThreadPriority.BelowNormal
			};
			_persistThread.Start();
		}

		public void StartSubmittingErrors()
		{
			if (_stopAllThreads) throw new InvalidOperationException("all threads have been stopped; restart prohibited");
			// Keeps at most one live submit thread; a stopped or finished one is replaced by a new
			// thread.
			if (_submitThread == null || !_submitThread.IsAlive)
			{
				// Cleared before the new thread starts, or its loop would exit at once.
				_stopSubmittingErrors = false;
				_submitThread = new Thread(ThreadStartSubmitErrors)
				{
					IsBackground = true,
					Priority = ThreadPriority.Lowest
				};
				_submitThread.Start();
			}
		}

		public void StopSubmittingErrors(bool waitForStop)
		{
			if (_stopAllThreads) return;
			if (_submitThread != null && _submitThread.IsAlive)
			{
				// The thread notices this between files or within one 500 ms sleep slice; Join
				// then blocks until it has exited.
				_stopSubmittingErrors = true;
				if (waitForStop) _submitThread.Join();
			}
		}

		private void ThreadStartFilterErrors()
		{
			if (_log.IsDebugEnabled) _log.Debug("Start filtering errors...");
			while (!_stopAllThreads)
			{
				FilterErrors();
				if (_stopAllThreads) break;
				// Sleeps in 500 ms slices, 2 × interval of them, checking the stop flag each time:
				// an interval of 30 gives 60 slices, so a stop is seen within half a second. An
				// interval of 0 or less skips the sleep.
				for (int intervalSeconds = Settings.Default.ErrorReportingFilterIntervalSeconds, i = 0; i < 2 * intervalSeconds && !_stopAllThreads; i++)
					Thread.Sleep(500);
			}
		}

		private void FilterErrors()
		{
			while (_unsavedErrors.Count > 0)
			{
				if (_stopAllThreads) break;
				ErrorInfo ei;
				if (!_unsavedErrors.TryDequeue(out ei)) break;
				try
				{
					// A cached hash means a file for it was already written, so the error is
					// dropped; continue leaves the lock and takes the next item.
					lock (_persistedErrorHashCache)
						if (_persistedErrorHashCache.Contains(ei.ErrorHash))
						{
							continue;
						}
					_filteredErrors.Enqueue(ei);
				}
				catch (Exception x)
				{
					_log.Error("Failed to filter error info " + ei.ErrorHash, x);
				}
			}
		}

		private void ThreadStartPersistErrors()
		{
			if (_log.IsDebugEnabled) _log.Debug("Start persisting errors...");
			while (!_stopAllThreads)
			{
				PersistErrors();
				if (_stopAllThreads) break;
				for (int intervalSeconds = Settings.Default.ErrorReportingPersistIntervalSeconds, i = 0; i < 2 * intervalSeconds && !_stopAllThreads; i++)
					Thread.Sleep(500);

			}
		}

		private void PersistErrors()
		{
			while (_filteredErrors.Count > 0)
			{
				if (_stopAllThreads) break;
				ErrorInfo ei;
				if (!_filteredErrors.TryDequeue(out ei)) break;
				try
				{
					// add this error to in memory cache
					lock (_persistedErrorHashCache) _persistedErrorHashCache.Add(ei.ErrorHash);

					// store error info on disk
					FileInfo f = new FileInfo(System.IO.Path.Combine(_baseDir.FullName, ei.PersistedErrorFilename));
					// The file name is the hash, so one file stands for every error with the same
					// class, method and type; continue here also skips the cache trim, which only
					// runs after a new file is written.
					if (f.Exists)
					{
						continue; // no need to serialize again
					}
					else
					{
						using (StreamWriter sw = f.CreateText())
						{
							_errorInfoXs.Serialize(sw, ei);
						}
						if (_log.IsDebugEnabled) _log.Debug("Error persisted: " + f.Name);
					}

					// trim the cache to size limit in case we overflowed it
					lock (_persistedErrorHashCache)
						while (_persistedErrorHashCache.Count > PersistedErrorHashCacheSize)
							_persistedErrorHashCache.RemoveAt(0);
				}
				catch (Exception x)
				{
					// A failed error is logged and lost from the queue; the loop goes on with the
					// next one.
					_log.Error("Failed to persist error info: " + ei.ErrorHash, x);
				}
			}
		}

		private void ThreadStartSubmitErrors()
		{
			if (_log.IsDebugEnabled) _log.Debug("Start submitting errors...");
			while (!_stopAllThreads && !_stopSubmittingErrors)
			{
				SubmitErrors();
				if (_stopAllThreads || _stopSubmittingErrors) break;
				for (int intervalSeconds = Settings.Default.ErrorReportingSubmitIntervalSeconds, i = 0; i < 2 * intervalSeconds && !_stopAllThreads && !_stopSubmittingErrors; i++)
					Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Works on the file list taken at the start of the pass. Each file gets its own client
		/// factory and channel, and is deleted only after ReportError returns, so a failed send
		/// leaves the file for the next pass.
		/// </summary>
		internal void SubmitErrors()
		{
			FileInfo[] fis = _baseDir.GetFiles("*.xml");
			int errorIndex = 0;
			// Returns before any event is raised when nothing is waiting.
			if (fis.Length == 0) return;
			if (_log.IsDebugEnabled) _log.Debug("Submitting " + fis.Length + " errors...");
			if (OnErrorSubmitted != null) OnErrorSubmitted(null, errorIndex, fis.Length);
			foreach (FileInfo fi in fis)
			{
				// A stop request takes effect between files, never in the middle of a send.
				if (_stopAllThreads || _stopSubmittingErrors) break;
				try
				{
					// read error info from disk
					ErrorInfo ei;
					using (StreamReader sr = fi.OpenText())
					{
						ei = (ErrorInfo)_errorInfoXs.Deserialize(sr);
					}

					// send error to service
					using (InstancesServiceClientFactory factory = new InstancesServiceClientFactory())
					{
						factory
							.CreateChannel()
							.ReportError(ei.ToWebService());
					}

					// mark error as submitted
					fi.Delete();
					_log.Info("Submitted error: " + fi.Name);

					// notify subscribers
					if (OnErrorSubmitted != null) OnErrorSubmitted(ei, ++errorIndex, fis.Length);
				}
				catch (Exception x)
				{
					_log.Error("Failed to submit error info " + fi.Name, x);
				}
			}
		}

		// handle exceptions
		private void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			_log.Info("Process is exiting");
			// false sets the stop flag without joining the worker threads.
			StopAllThreads(false);
			FilterErrors();
			PersistErrors();
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception x = (Exception)e.ExceptionObject;
			_log.Fatal("Unhandled exception", x);
			// The crash itself is queued like any other exception before the threads are stopped.
			AddException(x);

			// When the runtime is terminating, the threads are joined before the final filter and
			// persist calls.
			if (e.IsTerminating)
			{
				// no other events for current process to be handled
				StopAllThreads(true);
				FilterErrors();
				PersistErrors();
			}
		}

		private void StopAllThreads(bool wait)
		{
			if (_log.IsDebugEnabled) _log.Debug("Stopping all threads...");
			// Set before the joins so the worker loops see it and leave.
			_stopAllThreads = true;
			try
			{
				if (wait)
				{
					// Each join waits up to 10 seconds; Abort is called afterwards whether or not
					// the threads ended in time.
					_filterThread.Join(10000);
					// Lets a file being written end, so no partial file is left.
					_persistThread.Join(10000);
					_filterThread.Abort();
					_persistThread.Abort();
				}

				_log.Info("All threads stopped; wait: " + wait);
			}
			catch (Exception x)
			{
				_log.Error("Failed to wait for threads to stop", x);
			}
		}

		public void AddException(Exception e)
		{
			if (e == null) return;

			if (_unsavedErrors.Count >= ErrorReportingSingleton.MaxEnqueueCount)
			{
				_log.Warn("Queue is full (max = " + ErrorReportingSingleton.MaxEnqueueCount + ")");
				return;
			}
			// TimeStamp and Count take their defaults from the ErrorInfo field initialisers.
			ErrorInfo ei = new ErrorInfo();
			ParseException(ei, e);
			_unsavedErrors.Enqueue(ei);
		}

		public void AddLoggingEvent(LoggingEvent e)
		{
			if (e == null) return;

			if (_unsavedErrors.Count >= ErrorReportingSingleton.MaxEnqueueCount)
			{
				_log.Warn("Queue is full (max = " + ErrorReportingSingleton.MaxEnqueueCount + ")");
				return;
			}
			// ErrorType is always the name of LoggingEvent, so the hash groups these by logged
			// class and method; an attached exception goes into Inner, not into the outer fields.
			ErrorInfo ei = new ErrorInfo
			{
				TimeStamp = e.TimeStamp,
				Message = e.RenderedMessage,
				ErrorType = typeof(LoggingEvent).Name
			};
			if (e.LocationInformation != null)
			{
				ei.ClassName = e.LocationInformation.ClassName;
				ei.MethodName = e.LocationInformation.MethodName;
			}
			if (e.ExceptionObject != null)
			{
				ErrorInfo inner = new ErrorInfo();
				ParseException(inner, e.ExceptionObject);
				ei.Inner = inner;
			}
			_unsavedErrors.Enqueue(ei);
		}

		private void ParseException(ErrorInfo ei, Exception x)
		{
			if (ei == null) throw new ArgumentNullException("ei");
			if (x == null) return;
			// Recurses through InnerException, giving an Inner chain as deep as the exception
			// chain.
			ei.ErrorType = x.GetType().Name;
			ei.Message = x.Message;
			ei.StackTrace = x.StackTrace;
			// TargetSite can be null, leaving ClassName and MethodName null for the hash.
			if (x.TargetSite != null)
			{
				ei.MethodName = x.TargetSite.Name;
				ei.ClassName = x.TargetSite.DeclaringType.FullName;
			}
			if (x.InnerException != null)
			{
				ErrorInfo inner = new ErrorInfo();
				ParseException(inner, x.InnerException);
				ei.Inner = inner;
			}
		}

		[XmlRoot(ElementName = "err", Namespace = "http://codenameumbrella.codeplex.com/ErrorReporting")]
		public class ErrorInfo
		{
			[XmlAttribute("v")]
			public int VersionId = 3;

			[XmlAttribute("ts")]
			public DateTime TimeStamp = DateTime.Now;

			/// <summary>
			/// Built from class, method and type only, so errors differing just in message or stack
			/// trace share a hash and a file.
			/// </summary>
			[XmlAttribute("hash")]
			public string ErrorHash { get { return UmbrellaHelpers.CreateId(ClassName, MethodName, ErrorType); } }

			[XmlAttribute("c")]
			public int Count = 1;

			[XmlElement("type")]
			public string ErrorType;

			[XmlElement("msg")]
			public string Message;

			[XmlElement("class")]
			public string ClassName;

			[XmlElement("func")]
			public string MethodName;

			[XmlElement("trace")]
			public string StackTrace;

			[XmlElement("inner")]
			public ErrorInfo Inner;

			/// <summary>
			/// Excluded from the XML; it only names the file that holds the error.
			/// </summary>
			[XmlIgnore]
			public string PersistedErrorFilename { get { return ErrorHash + ".xml"; } }

			/// <summary>
			/// Copies every field into the service contract, converting Inner recursively and
			/// adding this installation's instance id when the error is sent.
			/// </summary>
			public ErrorReportingWCF ToWebService()
			{
				return new ErrorReportingWCF
				{
					InstanceId = UmbrellaRegistry.GetInstanceId(),
					VersionId = this.VersionId,
					TimeStamp = this.TimeStamp,
					ErrorHash = this.ErrorHash,
					Count = this.Count,
					ErrorType = this.ErrorType,
					Message = this.Message,
					ClassName = this.ClassName,
					MethodName = this.MethodName,
					StackTrace = this.StackTrace,
					Inner = this.Inner == null ? null : this.Inner.ToWebService()
				};
			}
		}
	}
}
