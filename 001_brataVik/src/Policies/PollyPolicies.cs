using System;
using System.Net.Http;
using Polly;
using Polly.Extensions.Http;

namespace brataVik.Policies
{
    /// <summary>
    /// Resilience policies for calls to the hub. Both are kept short so an unreachable hub fails
    /// fast instead of holding the user on a loading screen.
    /// </summary>
    public static class PollyPolicies
    {
        /// <summary>
        /// Retries transient failures (network errors, 5xx, 408) twice, after 200 and 400 ms.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy()
        {
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromMilliseconds(100 * Math.Pow(2, retryAttempt)));
        }

        /// <summary>
        /// Opens after 5 consecutive transient failures and stays open for 15 seconds.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> GetCircuitBreakerPolicy()
        {
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .CircuitBreakerAsync(5, TimeSpan.FromSeconds(15));
        }
    }
}
