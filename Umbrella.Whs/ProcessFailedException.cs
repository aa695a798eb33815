/*
 * Represents a process that ended with a failing exit code, keeping that code in ExitCode and
 * carrying it through serialization by writing it in GetObjectData and reading it back in the
 * protected constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Umbrella.Whs
{
    [Serializable]
    public class ProcessFailedException : Exception
    {
        public int ExitCode { get; protected set; }

        /// <summary>
        /// Leaves ExitCode at 0 and uses the default exception message.
        /// </summary>
        public ProcessFailedException() { }

        /// <summary>
        /// For example, exit code 3 gives "Process failed with exit code: 3".
        /// </summary>
        public ProcessFailedException(int exitCode) : base("Process failed with exit code: " + exitCode)
        {
            ExitCode = exitCode;
        }

        public ProcessFailedException(int exitCode, Exception inner) : base("Process failed with exit code: " + exitCode, inner)
        {
            ExitCode = exitCode;
        }

        /// <summary>
        /// Restores ExitCode, which GetObjectData saves.
        /// </summary>
        protected ProcessFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ExitCode = info.GetInt32("ExitCode");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This key must match the one read in the serialization constructor, or GetInt32
            // throws there.
            info.AddValue("ExitCode", ExitCode);
        }
    }
}
