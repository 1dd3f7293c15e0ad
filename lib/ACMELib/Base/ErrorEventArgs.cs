using System;

namespace ACME.Base
{
    /// <summary>
    /// Result of a device operation: the reason and, on success, the value read.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(FailReason reason, object value = null)
        {
            Reason = reason;
            Value = value;
        }

        public FailReason Reason { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// Success is also spelled None and NoError: one result under three names.
    /// </summary>
    public enum FailReason
    {
        Success = 0,
        None = Success,
        NoError = Success,
        NotConnected,
        InvalidData,
        VerifyFailed,
    }

    public enum LogInfoLevel
    {
        Info,
        OP,
        Error,
    }

    public enum MessageBoxType
    {
        Information,
        Error,
    }

    public class OnInfoArg : EventArgs
    {
        public OnInfoArg(string message, LogInfoLevel level)
        {
            Message = message;
            Level = level;
        }

        public string Message { get; private set; }

        public LogInfoLevel Level { get; private set; }
    }

    public class OnErrorArg : OnInfoArg
    {
        public OnErrorArg(string message, int code)
            : base(message, LogInfoLevel.Error)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// Thrown when a scene file was written by a newer version of the program.
    /// </summary>
    public class FileVersionTooHighException : Exception
    {
        public FileVersionTooHighException(Version fileVersion, Version appVersion)
            : base(string.Format("File version {0} is newer than {1}", fileVersion, appVersion))
        {
            FileVersion = fileVersion;
            AppVersion = appVersion;
        }

        public Version FileVersion { get; private set; }

        public Version AppVersion { get; private set; }
    }
}
