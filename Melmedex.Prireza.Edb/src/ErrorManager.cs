using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// EDB exception which throws error on the first error with a severity in severityToThrow or higher.
    /// By default, severityToThrow = Severity.Error so an exception is thrown on the first error event with severity Error or Fatal; 
    /// this allows the client to investigate the calling sequence if an exception is thrown.  
    /// Most all exceptions produced by EDB are of the base type EDBException; if the severity at 
    /// which it was thrown was Info e.g., the exception had type EDBInfoException.  Severities are 
    /// (in order from strongest to weakest) Fatal, Error, Warn, Info
    /// </summary>
    public class EDBException : Exception
    {
        internal EDBException() : base()
        {
        }

        internal EDBException(string message) : base(message)
        {
        }
    }

    class NamespaceDoc
    {
    }
}

namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Info severity level exception
    /// </summary>
    public class EDBInfoException : EDBException
    {
        internal EDBInfoException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Warn severity level exception
    /// </summary>
    public class EDBWarnException : EDBException
    {
        internal EDBWarnException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Error severity level exception
    /// </summary>
    public class EDBErrorException : EDBException
    {
        internal EDBErrorException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Fatal severity level exception
    /// </summary>
    public class EDBFatalException : EDBException
    {
        internal EDBFatalException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Exception for writing a read-only object
    /// </summary>
    public class ReadOnlyModificationAttemptException : EDBException
    {
        internal ReadOnlyModificationAttemptException() : base()
        {
        }
    }

    /// <summary>
    /// Manages EDB error messages
    /// </summary>
    /// 
    /// <example>
    /// <code>
    /// using System;
    /// using Melmedex.Prireza.Edb;
    /// 
    /// class Launcher
    /// {
    ///     //C-style main function; in the namew of this class
    ///     static int Main(string[] args)
    ///     {        
    ///         try
    ///         {
    ///             //prints out errors on the way and throws exceptions on errors with severity info
    ///             ErrorManager.ThrowSeverity = Severity.Info;
    ///         }
    ///         catch (EDBException exc)
    ///         {
    ///             Console.WriteLine("Got exception in C#: " + exc.Message);
    ///         }
    ///     }
    /// }
    /// </code>
    /// </example>
    /// 
    public static class ErrorManager
    {
        /// <summary>
        /// Default threshold: only Error and Fatal events raise exceptions until a caller lowers or
        /// raises it. The setting is static and shared by every caller.
        /// </summary>
        static Severity mThrowSeverity = Severity.Error;

        /// <summary>
        /// The severity at which an EDBException should be thrown on an error
        /// </summary>
        public static Severity ThrowSeverity
        {
            get
            {
                return mThrowSeverity;
            }
            set
            {
                mThrowSeverity = value;
            }
        }

        /// <summary>
        /// If the user wishes to log EDB messages without checking for exceptions, set this function
        /// </summary>
        public static Action<Severity, string> Logger
        {
            get;
            set;
        }

        /// <summary>
        /// If the user wishes to log EDB messages and the stack trace, ste this function
        /// </summary>
        public static Action<Severity, string, string> LoggerWithStack
        {
            get;
            set;
        }

        /// <summary>
        /// Disable the EDB error dialog
        /// </summary>
        public static void DisableLoggedErrorDialog()
        {
            EDB_DisableLoggedErrorDialog();
        }

        /// <summary>
        /// Enable the EDB error dialog
        /// </summary>
        public static void EnableLoggedErrorDialog()
        {
            EDB_EnableLoggedErrorDialog();
        }

        /// <summary>
        /// The native side reports severities and messages through two callbacks; the messages
        /// arrive as one XML string that is split into a list afterwards.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDB_GetErrMgrErrorsXML(ReturnValueCapturer.SetLongVectorReturnValue severityListCaptureFunc,
            MarshalUtil.SetAsciiStringReturnValue messageListCaptureFunc);

        /// <summary>
        /// Returns the severity of the first error at or above the threshold and passes its message
        /// through the callback; the message is empty when no error qualifies.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDB_GetErrMgrFirstErrorAtThreshold(
            [MarshalAs(UnmanagedType.I4)] Severity threshold, MarshalUtil.SetAsciiStringReturnValue strCaptureFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDB_DisableLoggedErrorDialog();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDB_EnableLoggedErrorDialog();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDB_GetErrMgrCount();

        internal static int GetCount()
        {
            return EDB_GetErrMgrCount();
        }

        /// <summary>
        /// Pairs each severity with the message at the same index. The loop runs over the severity
        /// count, so a message list shorter than the severity list throws
        /// ArgumentOutOfRangeException, while extra messages are dropped.
        /// </summary>
        internal static IEnumerable<Tuple<Severity, string>> GetErrors()
        {
            NonNullReturnValueCapturer severityListCaptureFunc = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue severityListSetter = severityListCaptureFunc.SetLongVector;
            NonNullReturnValueCapturer msgListCaptureFunc = new NonNullReturnValueCapturer();
            // The capturers are non-null wrappers, so an empty native result yields an empty list
            // and empty string rather than null.
            EDB_GetErrMgrErrorsXML(severityListSetter, msgListCaptureFunc.AsciiStringSetter());

            IList<object> severityListForCOM = severityListCaptureFunc.LongVectorAsObjectList;

            IList<string> messageList = ObjBase.XMLStringToNonNullList(msgListCaptureFunc.StringReturnValue);

            List<Tuple<Severity, string>> severityStringList = new List<Tuple<Severity, string>>();
            for (int lineIter = 0; lineIter < severityListForCOM.Count; lineIter++)
            {
                // Severities come back as boxed integers and are converted before the cast, so an
                // unboxing cast to the wrong integer type is avoided.
                Severity severity = (Severity)Convert.ToInt32(severityListForCOM[lineIter]);
                severityStringList.Add(new Tuple<Severity, string>(severity, messageList[lineIter]));
            }

            return severityStringList;
        }

        /// <summary>
        /// Both outputs are always assigned; an empty message means nothing should be thrown,
        /// whatever severity was returned.
        /// </summary>
        internal static void GetFirstErrorAtThreshold(Severity threshold, out string messageToThrow, out Severity severityToThrow)
        {
            NonNullReturnValueCapturer strCaptureFunc = new NonNullReturnValueCapturer();
            MarshalUtil.SetAsciiStringReturnValue strSetter = strCaptureFunc.AsciiStringSetter();
            severityToThrow = (Severity)EDB_GetErrMgrFirstErrorAtThreshold(threshold, strSetter);
            messageToThrow = strCaptureFunc.StringReturnValue;
        }
    }
}
