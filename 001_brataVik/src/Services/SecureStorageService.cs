using EnsureThat;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace brataVik.Services
{
    /// <summary>
    /// Service used as a wrapper around local native secure storage.
    /// </summary>
    public class SecureStorageService : ISecureStorageService
    {
        #region Private Fields

        /// <summary>
        /// A logger object used to log outputs.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        ///  A <see cref="IDialogService"/> object as a service for all dialog interactions in the application.
        /// </summary>
        private readonly IDialogService _dialogService;

        #endregion Private Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureStorageService"/> class.
        /// </summary>
        /// <param name="dialogService">A <see cref="IDialogService"/> object used as a service for all dialog interactions in the application.</param>
        public SecureStorageService(IDialogService dialogService)
        {
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// Gets the value associated with particular key from Secure Storage.
        /// </summary>
        /// <param name="key">A <see cref="string"/> representing the key in order to retrieves the value from storage.</param>
        /// <returns>A <see cref="Task{string}"/> that evaluates to a <see cref="string"/> which represents the value associated with the key.</returns>
        public async Task<string> Get(string key)
        {
            try
            {
                // Failures of the native store are handled below; the caller still sees the
                // original exception.
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception e)
            {
                // Shows the error and wipes all secure storage before the exception is rethrown.
                await HandleSecureStorageFailure(e);

                // A bare throw keeps the original stack trace. If the handler itself throws, that
                // exception replaces this one.
                throw;
            }
        }

        /// <summary>
        /// Saves and adds the key and value to Secure Storage.
        /// </summary>
        /// <param name="key">A <see cref="string"/> representing the key and item name/ id to store the value under.</param>
        /// <param name="value">A <see cref="string"/> representing the value which needs to be stored.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task Set(string key, string value)
        {
            try
            {
                // Only the key name is logged, never the value.
                _logger.LogDebug($"Set Secure Storage {key}.");
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception e)
            {
                await HandleSecureStorageFailure(e);

                throw;
            }
        }

        /// <summary>
        /// Removes the key and value from Secure Storage.
        /// </summary>
        /// <param name="key">A <see cref="string"/> representing the identifier of the <see cref="ApplicationData.Tokens"/> object to remove.</param>
        public void Remove(string key)
        {
            try
            {
                _logger.LogDebug($"Removing secure storage token: {key}");
                SecureStorage.Remove(key);
            }
            catch (Exception e)
            {
                // Not waited for: the dialog needs the main thread, which may be the one calling.
                _ = HandleSecureStorageFailure(e);

                // The rethrow can happen before the dialog and the wipe have finished. Errors from
                // the handler are not seen by the caller.
                throw;
            }
        }

        /// <summary>
        /// Removes all storage from Secure Storage.
        /// </summary>
        public void RemoveAll()
        {
            try
            {
                _logger.LogDebug("Clearing Secure Storage.");
                SecureStorage.RemoveAll();
            }
            catch (Exception e)
            {
                // Not waited for: the dialog needs the main thread, which may be the one calling.
                _ = HandleSecureStorageFailure(e);

                throw;
            }
        }

        #region Private Methods

        /// <summary>
        /// Handles iOS/ Mac Settings sync secure storage failure.
        /// </summary>
        /// <param name="e">The <see cref="Exception"/> which was encountered when brataVik is trying to access secure storage.</param>
        private async Task HandleSecureStorageFailure(Exception e)
        {
            // Order is log, dialog, then wipe; the wipe waits until the dialog task has completed.
            ErrorManagementService.LogException(_logger, e, LogLevel.Error);

            // Handle configured specifically for scenarios where secure storage was backed up by Xcode.
            await _dialogService.ShowErrorAsync("Error",
                "Error while accessing secure storage on device. Launch application and try again.",
                "OK");

            // Ensure data is removed from secure storage to manage user migration from daldaNexCompose to brataVik.
            SecureStorage.RemoveAll();
        }

        #endregion Private Methods
    }
}
