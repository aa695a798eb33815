/*
 * Runs an external program to completion, sends its console output to a log4net logger, and turns
 * a failed start or a nonzero exit code into an exception. The constructor fixes the program,
 * arguments and working directory and builds a logger for that program. Run starts the process
 * with no window, redirecting standard output only when Debug is enabled and standard error only
 * when Warn is enabled. Redirected lines are logged by the event handlers, and any exception is
 * logged at Error and rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;

namespace Umbrella.Whs
{
    public class RunProcessLogged
    {
        readonly ILog _log;

        #region Properties
        /// <summary>
        /// The three values are set only by the constructor, because the setters are private.
        /// </summary>
        string _exeFile;
        public string ExeFile
        {
            get { return _exeFile; }
            private set { _exeFile = value; }
        }

        string _arguments;
        public string Arguments
        {
            get { return _arguments; }
            private set { _arguments = value; }
        }

        string _workingDirectory;
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            private set { _workingDirectory = value; }
        }
        #endregion Properties


        #region Startup
        /// <summary>
        /// Only exeFile is checked; arguments and workingDir may be null or empty.
        /// </summary>
        public RunProcessLogged(string exeFile, string arguments, string workingDir)
        {
            if (string.IsNullOrEmpty(exeFile))
                throw new ArgumentException("null or empty", "exeFile");

            ExeFile = exeFile;
            Arguments = arguments;
            WorkingDirectory = workingDir;
            // The logger name carries the program name, so log levels can be set per program. For
            // "C:\tools\setup.exe" the name is "Umbrella.Whs.RunProcessLogged#setup".
            _log = LogManager.GetLogger(GetType().FullName + "#" + Path.GetFileNameWithoutExtension(exeFile));
        }

        /// <summary>
        /// Passes a null working directory to the main constructor.
        /// </summary>
        public RunProcessLogged(string exeFile, string arguments)
            : this(exeFile, arguments, null)
        {
        }
        #endregion Startup

        public void Run()
        {
            _log.Info("Starting process: " + ExeFile);
            try
            {
                // UseShellExecute must be false for redirection to work. The redirect flags read
                // the log levels once, here, so a level change during the run does not change
                // which streams are captured.
                var psi = new ProcessStartInfo
                              {
                                  FileName = ExeFile,
                                  Arguments = Arguments,
                                  WorkingDirectory = WorkingDirectory,
                                  CreateNoWindow = true,
                                  UseShellExecute = false,
                                  RedirectStandardOutput = _log.IsDebugEnabled,
                                  RedirectStandardError = _log.IsWarnEnabled,
                              };

                using (var process = new Process())
                {
                    process.StartInfo = psi;
                    if (_log.IsDebugEnabled)
                    {
                        process.OutputDataReceived += p_OutputDataReceived;
                    }
                    if (_log.IsWarnEnabled)
                    {
                        process.ErrorDataReceived += p_ErrorDataReceived;
                    }

                    if (!process.Start()) throw new Exception("Failed to start process");

                    // Async reading may only start after Start(), and only on a redirected stream.
                    // Otherwise it throws InvalidOperationException.
                    if (psi.RedirectStandardOutput) process.BeginOutputReadLine();
                    if (psi.RedirectStandardError) process.BeginErrorReadLine();

                    // This has no timeout, so a hung program blocks the caller. The parameterless wait
                    // also lets the async readers drain.
                    process.WaitForExit();
                    _log.Info("Exit code: " + process.ExitCode);
                    // For example, exit code 3 throws ProcessFailedException(3), which the catch
                    // below logs and rethrows.
                    if (process.ExitCode != 0)
                        throw new ProcessFailedException(process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                // This also catches the ProcessFailedException thrown above, so a failed run is
                // logged both as an exit code and as an error.
                _log.Error("Failed to run process: " + ExeFile, ex);
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        void p_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Data is null when the stream closes. Empty lines are dropped too.
            if (!string.IsNullOrEmpty(e.Data)) _log.Warn(e.Data);
        }

        /// <summary>
        /// Standard output lines go to Debug. Like the error handler, this runs on a thread other
        /// than the one that called Run.
        /// </summary>
        void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data)) _log.Debug(e.Data);
        }
    }
}
