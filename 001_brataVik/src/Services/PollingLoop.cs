using System;
using System.Threading;
using System.Threading.Tasks;
using brataVik.Helpers;
using Microsoft.Extensions.Logging;

namespace brataVik.Services
{
    /// <summary>
    /// The hub polling loop of ChatRoomHubService and UserHubService, in the form ChatMessageHubService
    /// uses: one loop at a time per mutex, one pass per interval until the token is cancelled; a failed
    /// pass is logged and the loop goes on.
    /// </summary>
    internal static class PollingLoop
    {
        public static async Task RunAsync(SemaphoreSlim mutex, int intervalSeconds, Func<Task> pass, CancellationToken cancellationToken)
        {
            var acquired = false;
            try
            {
                // A zero timeout makes this a try-acquire, so only one refresh loop runs at a time
                // across all instances.
                acquired = await mutex.WaitAsync(0, cancellationToken);
                if (acquired)
                {
                    do
                    {
                        try
                        {
                            var refreshStartedOn = DateTime.Now;
                            await pass();

                            var sleepFor = refreshStartedOn.AddSeconds(intervalSeconds) - DateTime.Now;
                            if (sleepFor > TimeSpan.Zero)
                            {
                                await Task.Delay(sleepFor, cancellationToken);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                        catch (Exception ex)
                        {
                            ErrorManagementService.LogException(LoggingHelper.Log(), ex, LogLevel.Critical);
                        }
                    }
                    while (!cancellationToken.IsCancellationRequested);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(LoggingHelper.Log(), ex, LogLevel.Critical);
            }
            finally
            {
                if (acquired)
                {
                    mutex.Release();
                }
            }
        }

        /// <summary>
        /// Cancels a loop's token source, so a loop waiting on its token stops before the source is
        /// disposed, and hands out a fresh one.
        /// </summary>
        public static CancellationTokenSource Renew(CancellationTokenSource source)
        {
            if (source.Token.CanBeCanceled)
            {
                source.Cancel();
            }
            source.Dispose();
            return new CancellationTokenSource();
        }
    }
}
