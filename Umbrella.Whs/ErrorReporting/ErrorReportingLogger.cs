/*
 * Forwards each log4net event to the error reporting singleton and swallows any exception that
 * forwarding throws.
 */
using log4net.Appender;
using log4net.Core;

namespace Umbrella.Whs.ErrorReporting {
   public sealed class ErrorReportingLogger : AppenderSkeleton {
      protected override void Append(LoggingEvent le) {
         try {
            ErrorReportingSingleton.Instance.AddLoggingEvent(le);
         }
         catch { }
      }
   }
}
