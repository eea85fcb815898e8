// Replacement for the host library PWUtil5 (it can't be had): the Begin/End pattern the add-in's
// calls are built on.
using System;
using System.ComponentModel;
using System.Threading;

namespace PWUtil5
{
    /// <summary>
    /// Result of an asynchronous call: completed once with a value or an exception, which calls
    /// the callback; EndInvoke waits for it.
    /// </summary>
    public class AsyncResult<T> : IAsyncResult
    {
        #region Internal Vars
        private readonly AsyncCallback m_Callback;
        private readonly object m_State;
        private readonly ManualResetEvent m_Completed = new ManualResetEvent(false);
        private bool m_CompletedSynchronously;
        private T m_Result;
        private Exception m_Exception;
        #endregion

        #region ctor
        /// <summary>
        /// A pending result that calls the callback, if any, when it completes.
        /// </summary>
        public AsyncResult(AsyncCallback callback, object state)
        {
            m_Callback = callback;
            m_State = state;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Completes the call with its value.
        /// </summary>
        public void SetAsCompleted(T result, bool completedSynchronously)
        {
            m_Result = result;
            Complete(null, completedSynchronously);
        }

        /// <summary>
        /// Completes the call with the exception End throws.
        /// </summary>
        public void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            Complete(exception, completedSynchronously);
        }

        private void Complete(Exception exception, bool completedSynchronously)
        {
            m_Exception = exception;
            m_CompletedSynchronously = completedSynchronously;
            m_Completed.Set();
            if (m_Callback != null)
            {
                m_Callback(this);
            }
        }

        /// <summary>
        /// Waits for completion; gives the value or throws the exception the call completed with.
        /// </summary>
        public T EndInvoke()
        {
            m_Completed.WaitOne();
            if (m_Exception != null)
            {
                throw m_Exception;
            }
            return m_Result;
        }
        #endregion

        #region IAsyncResult Members
        /// <summary>The state the caller handed in.</summary>
        public object AsyncState { get { return m_State; } }
        /// <summary>Signalled on completion.</summary>
        public WaitHandle AsyncWaitHandle { get { return m_Completed; } }
        /// <summary>Whether the call completed in its Begin call.</summary>
        public bool CompletedSynchronously { get { return m_CompletedSynchronously; } }
        /// <summary>Whether the call completed.</summary>
        public bool IsCompleted { get { return m_Completed.WaitOne(0); } }
        #endregion
    }

    /// <summary>
    /// Hands an action its async result.
    /// </summary>
    public class ActionParameter
    {
        #region ctor
        /// <summary>
        /// Parameter of the call with the given request id.
        /// </summary>
        public ActionParameter(IAsyncResult asyncResult, string requestId)
        {
            AsyncResult = asyncResult;
        }
        #endregion

        #region Properties
        /// <summary>The result the action completes.</summary>
        public IAsyncResult AsyncResult { get; private set; }
        #endregion
    }

    /// <summary>
    /// Hands an action its async result and one argument.
    /// </summary>
    public class ActionParameterResult1<T1> : ActionParameter
    {
        #region ctor
        /// <summary>
        /// Parameter of the call with the given request id and argument.
        /// </summary>
        public ActionParameterResult1(IAsyncResult asyncResult, string requestId, T1 result1)
            : base(asyncResult, requestId)
        {
            Result1 = result1;
        }
        #endregion

        #region Properties
        /// <summary>The first argument.</summary>
        public T1 Result1 { get; private set; }
        #endregion
    }

    /// <summary>
    /// Hands an action its async result and two arguments.
    /// </summary>
    public class ActionParameterResult2<T1, T2> : ActionParameterResult1<T1>
    {
        #region ctor
        /// <summary>
        /// Parameter of the call with the given request id and arguments.
        /// </summary>
        public ActionParameterResult2(IAsyncResult asyncResult, string requestId, T1 result1, T2 result2)
            : base(asyncResult, requestId, result1)
        {
            Result2 = result2;
        }
        #endregion

        #region Properties
        /// <summary>The second argument.</summary>
        public T2 Result2 { get; private set; }
        #endregion
    }

    /// <summary>
    /// Starts actions and ends their calls.
    /// </summary>
    public static class AsyncResultFactory
    {
        /// <summary>
        /// Runs the action on the thread pool; gives the parameter's async result.
        /// </summary>
        public static IAsyncResult StartAction(ActionParameter parameter, WaitCallback action)
        {
            ThreadPool.QueueUserWorkItem(action, parameter);
            return parameter.AsyncResult;
        }

        /// <summary>
        /// Runs the action on the invoker's thread: at once when the caller is on it already, else
        /// marshalled there.
        /// </summary>
        public static IAsyncResult StartAction(ActionParameter parameter, WaitCallback action, ISynchronizeInvoke invoker)
        {
            if (invoker == null)
            {
                return StartAction(parameter, action);
            }
            if (invoker.InvokeRequired)
            {
                invoker.BeginInvoke(action, new object[] { parameter });
            }
            else
            {
                action(parameter);
            }
            return parameter.AsyncResult;
        }

        /// <summary>
        /// Waits for the call; gives its value or throws the exception it completed with.
        /// </summary>
        public static T EndAction<T>(IAsyncResult asyncResult)
        {
            return ((AsyncResult<T>)asyncResult).EndInvoke();
        }

        /// <summary>
        /// EndAction for calls that give a bool.
        /// </summary>
        public static bool EndActionBool(IAsyncResult asyncResult)
        {
            return EndAction<bool>(asyncResult);
        }
    }
}
