/*
 * Wraps any object implementing a closed form of IAsyncActionProvider<> and calls its Execute,
 * ProcessIncomingLogs and ProcessOutgoingLogs methods through reflection, so callers need not know
 * the generic argument. The constructor checks the interface and looks each method up by name
 * once. Later calls invoke these methods on the stored instance. ExecuteActionAsync turns the
 * callback style of Execute into a Task. The two log methods copy whatever enumerable the action
 * returns into a List<object>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace SqliteExtensions.Synchronization
{
    public class AsyncActionWrapper
    {
        /// <summary>
        /// Typed as object because the provider's generic argument is known only at run time.
        /// </summary>
        private object _asyncAction;
        private Type parameterType;

        /// <summary>
        /// Looked up by name only; GetMethod returns null when no such method exists and throws
        /// AmbiguousMatchException when the name is overloaded.
        /// </summary>
        public MethodInfo _executeActionMethodInfo;
        public MethodInfo _processIncomingLogs;
        public MethodInfo _processOutgoingLogs;

        public AsyncActionWrapper(object asyncAction)
        {
            var isAsyncAction = false;
            // Every interface is scanned, so any type argument of IAsyncActionProvider<> is
            // accepted.
            foreach (var i in asyncAction.GetType().GetInterfaces())
            {
                if(i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IAsyncActionProvider<>))
                {
                    isAsyncAction = true;
                }
            }

            if(!isAsyncAction)
            {
                throw new ArgumentException($"{asyncAction.GetType().Name} does not impelement IAsyncAction interface.");
            }

            this._asyncAction = asyncAction;
            this._executeActionMethodInfo = asyncAction.GetType().GetMethod("Execute");
            this._processIncomingLogs = asyncAction.GetType().GetMethod("ProcessIncomingLogs");
            this._processOutgoingLogs = asyncAction.GetType().GetMethod("ProcessOutgoingLogs");
        }

        public void ExecuteAction(object parameters, Action<AsyncActionResult, object> onFinish)
        {
            // Arguments are passed positionally, so the target Execute must take parameters then
            // the callback; exceptions it throws arrive wrapped in TargetInvocationException.
            _executeActionMethodInfo.Invoke(_asyncAction, new object[] { parameters, onFinish });
        }

        /// <summary>
        /// Executes the <see cref="AsyncAction"/>
        /// </summary>
        /// <param name="parameters">The parameters of the async action</param>
        /// <returns>Result of async action</returns>
        public Task<AsyncActionResults> ExecuteActionAsync(object parameters)
        {
            // The task stays pending until the action calls onFinish; a second call would make
            // SetResult throw.
            var resultTcs = new TaskCompletionSource<AsyncActionResults>();

            ExecuteAction(parameters, (result, additionalDetails) =>
            {
                resultTcs.SetResult(new AsyncActionResults()
                {
                    Result = result,
                    AdditionalData = additionalDetails
                });
            });

            return resultTcs.Task;
        }

        /// <summary>
        /// Processes the incoming logs
        /// </summary>
        /// <param name="incomingLogRepository"></param>
        /// <returns>The list of  new log ids to save to <see cref="AsyncActionLog"/></returns>
        public List<object> ProcessIncomingLogs(LogRepository incomingLogRepository)
        {
            // The result is treated as a non-generic IEnumerable and copied item by item, keeping
            // the items' runtime types.
            var result = _processIncomingLogs.Invoke(_asyncAction, new object[] { incomingLogRepository });

            var newLogIds = new List<object>();

            // A null or non-enumerable result makes the cast null, and the foreach then throws.
            foreach(var item in result as IEnumerable)
            {
                newLogIds.Add(item);
            }

            return newLogIds;
        }

        /// <summary>
        /// Processes the outgoing logs
        /// </summary>
        /// <param name="outgoingLogRepository">The outgoing log repository</param>
        /// <returns>The list of new log ids to save to <see cref="AsyncActionLog"/></returns>
        public List<object> ProcessOutgoingLogs(LogRepository outgoingLogRepository)
        {
            var result = _processOutgoingLogs.Invoke(_asyncAction, new object[] { outgoingLogRepository });

            var newLogIds = new List<object>();

            foreach(var item in result as IEnumerable)
            {
                newLogIds.Add(item);
            }

            return newLogIds;
        }
    }
}
