using System;
using System.Runtime.Serialization;

namespace Umbrella.Whs
{
    [Serializable]
    public class ProcessFailedException : Exception
    {
        public int ExitCode { get; protected set; }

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
        /// This constructor does not restore ExitCode, so it reads 0 after deserialization.
        /// </summary>
        protected ProcessFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
