/*
 * Wraps a service call so that a failure is logged as TypeName.operation and then rethrown
 * unchanged.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Decorators
{
    /// <summary>Runs a call to an online service, logging it by name when it fails.</summary>
    public static class DecoratorSiteExecutor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public static TResult ExecuteWithReturn<TService, TArg, TResult>(TService service, Func<TService, TArg, TResult> call, string operationName, IUIContext context, TArg argument)
        {
            try
            {
                return call(service, argument);
            }
            catch (Exception ex)
            {
                // For example, TService CustomerService with operationName Save logs
                // "CustomerService.Save failed".
                Logger.ErrorException($"{typeof(TService).Name}.{operationName} failed", ex);
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers still see the failure.
                throw;
            }
        }
    }
}
