using brataVik.Services;
using System;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;

namespace brataVik.Extensions
{
    /// <summary>
    /// Helper for device functionality.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// Executes an action on the main thread.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        public static void InvokeAsyncOnMainThread(Action action)
        {
            try
            {
                // This only queues the action. Exceptions thrown inside the action later on the
                // main thread are not caught by this block.
                MainThread.BeginInvokeOnMainThread(action);
            }
            catch (Exception ex)
            {
                ErrorManagementService.LogException(GetService.Resolve<ILogger>(), ex, LogLevel.Error);
            }
        }
    }
}
