using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Parent class for EDB classes that generate EDBExceptions on error.
    /// </summary>
    public abstract class EDBExceptionThrowingClass
    {
        /// <summary>
        /// Constructor for EDBExceptionThrowingClass
        /// </summary>
        protected EDBExceptionThrowingClass() : base()
        {
        }

        /// <summary>
        /// Error filtering
        /// </summary>
        /// 
        /// <param name="objsToKeepAlive">list of objects to protect from GC</param>
        internal static void HandleErrors(IList<object> objsToKeepAlive = null)
        {
            // Keeps the listed objects reachable up to this point, so native memory they back is
            // not collected during the preceding native call.
            KeepAlive(objsToKeepAlive);

            // Fast path: with no queued native messages, neither the loggers nor the exception
            // path run.
            if(ErrorManager.GetCount() == 0)
            {
                return;
            }

            string messageToThrow;
            Severity severityToThrow;
            // The threshold is read now, so a change to ThrowSeverity applies from the next call
            // onward.
            ErrorManager.GetFirstErrorAtThreshold(ErrorManager.ThrowSeverity, out messageToThrow, out severityToThrow);

            // Each logger receives every queued message, including those below the throw
            // threshold, before any exception is raised.
            IEnumerable<Tuple<Severity, string>> severityMessagesList = ErrorManager.GetErrors();
            if (ErrorManager.Logger != null)
            {
                foreach (Tuple<Severity, string> severityMessage in severityMessagesList)
                {
                    ErrorManager.Logger(severityMessage.Item1, severityMessage.Item2);
                }
            }
            if (ErrorManager.LoggerWithStack != null)
            {
                // The stack trace is captured once and shared across all messages of this batch.
                if (severityMessagesList.Any())
                {
                    string stackTrace = Environment.StackTrace;
                    foreach (var severityMessage in severityMessagesList)
                    {
                        ErrorManager.LoggerWithStack(severityMessage.Item1, severityMessage.Item2, stackTrace);
                    }
                }
            }

            // An empty message means no error reached the threshold; an unknown severity also
            // falls through without throwing.
            if(messageToThrow.Length != 0)
            {
                switch(severityToThrow)
                {
                    case Severity.Info:
                        throw new EDBInfoException(messageToThrow);
                    case Severity.Warn:
                        throw new EDBWarnException(messageToThrow);
                    case Severity.Error:
                        throw new EDBErrorException(messageToThrow);
                    case Severity.Fatal:
                        throw new EDBFatalException(messageToThrow);
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Error filtering, also returns value; useful in C# code when value
        /// also needs to be returned
        /// </summary>
        /// 
        /// <param name="value">return value</param>
        /// <param name="objsToKeepAlive">list of objects to protect from GC</param>
        /// <returns>returns "value"</returns>
        internal static T HandleErrors<T>(T value, IList<object> objsToKeepAlive = null)
        {
            // Generic overload so a native return value can be checked and passed on in one
            // expression.
            HandleErrors(objsToKeepAlive);
            return value;
        }

        /// <summary>
        /// Error filtering for a value and one object to protect from GC
        /// </summary>
        internal static T HandleErrors<T>(T value, object objToKeepAlive)
        {
            return HandleErrors(value, new List<object> { objToKeepAlive });
        }

        internal static void KeepAlive(IList<object> objsToKeepAlive)
        {
            if (objsToKeepAlive != null)
            {
                foreach (object keepAliveObj in objsToKeepAlive)
                {
                    if (keepAliveObj != null)
                    {
                        GC.KeepAlive(keepAliveObj);
                    }
                }
            }
        }
    }
}
