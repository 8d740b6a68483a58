using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Exemplifies command execution for edb. All changes made to a cell should 
    /// be done as a command, even though they are not undoable. Commands are 
    /// used to ensure consistency. 
    /// </summary>
    /// 
    /// <example>
    /// To execute a command:
    /// <code lang="C#">
    /// public void DoSomething()
    /// {
    ///     Command cmd = new Command();
    ///     //Have to pass reference for the method that will be called as command executor
    /// 
    ///     cmd.Execute(delegate(Command mycmd)
    ///                 {
    ///                     //Now operate on mycmd
    ///                     mycmd.GetActiveLayout().SomeEDBFunction();
    ///                 });
    /// }
    /// </code>
    /// </example>
    public class Command : ObjBase
    {
        /// <summary>
        /// Type for the command executing delegate
        /// </summary>
        /// <param name="cmd">The command being executed</param>
        public delegate void CommandExecutor(Command cmd);

        /// <summary>
        /// Static so the parameterless native callback can find the command being run; this makes
        /// Execute non-reentrant and not safe to run on two threads at once.
        /// </summary>
        private static Command mCurrentCommand;
        private CommandExecutor mCommandExecutor;
        private ExceptionDispatchInfo mExecutorException;
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void EDBCommand_Executor();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBCommand_Create();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBCommand_Execute(IntPtr hdl, EDBCommand_Executor execCmd);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBCommand_GetActiveLayout(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBCommand_GetActiveDatabase(IntPtr hdl);

        internal Command(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Create command object: Command cmd = new Command();
        /// </summary>
        public Command() : base()
        {
            EDBHandle = EDBCommand_Create();
            // The handle is not owned by this object, so it is not released through this wrapper.
            IsOwner = false;
            // Surfaces any native error raised while creating the command as an EDBException.
            HandleErrors();
        }

        /// <summary>
        /// Gets active Layout after the command execution.
        /// </summary>
        /// <returns>Active Layout</returns>
        public Layout GetActiveLayout()
        {
            // The returned layout wraps a native handle without taking ownership of it.
            Layout retVal = new Layout(EDBCommand_GetActiveLayout(EDBHandle));
            return retVal;
        }

        /// <summary>
        /// Gets active database after the command execution. 
        /// </summary>
        /// <returns>Active database</returns>
        public Database GetActiveDatabase()
        {
            Database retVal = new Database(EDBCommand_GetActiveDatabase(EDBHandle));
            return retVal;
        }

        /// <summary>
        /// Executes a command passed as function pointer.
        /// </summary>
        /// <param name="f">Function to be executed</param>
        public void Execute(CommandExecutor f)
        {
            // The static slot must be set before the native call, because the native side invokes
            // ExecuteInternal, which reads it.
            mCurrentCommand = this;
            mCommandExecutor = f;

            // The method group becomes a delegate kept alive only for the duration of this call;
            // the native side must not keep the pointer after returning.
            EDBCommand_Execute(EDBHandle, ExecuteInternal);

            // An exception cannot travel back through the native frame, so ExecuteInternal keeps the
            // executor's and it is thrown here, as it was thrown, once the slots are cleared.
            ExceptionDispatchInfo executorException = mExecutorException;
            mCurrentCommand = null;
            mCommandExecutor = null;
            mExecutorException = null;
            executorException?.Throw();
        }

        static void ExecuteInternal()
        {
            // Guards against a callback arriving after Execute has cleared the slot.
            if(mCurrentCommand != null)
            {
                try
                {
                    mCurrentCommand.mCommandExecutor(mCurrentCommand);
                }
                catch (Exception e)
                {
                    mCurrentCommand.mExecutorException = ExceptionDispatchInfo.Capture(e);
                }
            }
        }
    }
}
