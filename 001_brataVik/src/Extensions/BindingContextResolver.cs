using EnsureThat;
using Microsoft.Extensions.Logging;
using brataVik.Services;
using System;

namespace brataVik.Extensions
{
    /// <summary>
    /// Binding context resolver.
    /// </summary>
    public static class BindingContextResolver
    {
        /// <summary>
        /// Get typed binding context.
        /// </summary>
        /// <typeparam name="T">Type to resolve as.</typeparam>
        /// <param name="context">Context that was retrieved from Binding__Context.</param>
        /// <param name="logger">Logger.</param>
        /// <returns>Binding context, with automatic type casting applied.</returns>
        public static T Resolve<T>(this object context, ILogger logger)
        {
            // The logger is checked first so the failure path below can always log before it
            // throws.
            Ensure.That(logger).IsNotNull();
            if (context is T resolvedContext)
            {
                return resolvedContext;
            }

            var ex = new InvalidOperationException("Failed to resolve binding context of appropriate type.");
            // A wrong context type is logged as critical and then thrown. The caller never gets a
            // default value back.
            ErrorManagementService.LogException(logger, ex, LogLevel.Critical);

            throw ex;
        }
    }
}
