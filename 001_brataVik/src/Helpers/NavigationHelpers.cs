using EnsureThat;
using brataVik.Constants;
using brataVik.Views;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Models;
using brataVik.Views.Messages;
using brataVik.Views.RegistrationLogin;
using brataVik.DTO.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace brataVik.Helpers
{
    /// <summary>
    /// Navigation Helpers.
    /// </summary>
    public static class NavigationHelpers
    {
        /// <summary>
        /// Execute logout.
        /// </summary>
        /// <param name="sender">Calling page.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="dataDeleter">Data deleter.</param>
        /// <param name="notificationRegistrationService">Notification registration service.</param>
        /// <param name="isUserInitiated">Whether the logout was initiated by the user.</param>
        /// <param name="logoutReason">The reason for the logout.</param>
        /// <returns>The task.</returns>
        public static async Task ExecuteLogout(this object sender, IAppNavigationService navigationService, IDataDeleter dataDeleter, INotificationRegistrationService notificationRegistrationService, bool isUserInitiated = false, string logoutReason = null)
        {
            Ensure.That(navigationService, nameof(navigationService)).IsNotNull();
            Ensure.That(dataDeleter, nameof(dataDeleter)).IsNotNull();

            // Only a user-initiated logout unregisters the device and wipes local data. An
            // automatic logout keeps the data so a PIN can resume the session.
            if (isUserInitiated)
            {
                // unregister this device.
                await notificationRegistrationService.UnregisterDevice();

                // clear data on user initiated logout.
                dataDeleter.DeleteAppData();
            }

            // The session manager is resolved here and not passed in, so it comes from the
            // container at call time.
            var sessionManager = GetService.Resolve<SessionManager>();

            // A valid PIN session turns an automatic logout into a PIN prompt. A user-initiated
            // logout always ends the session, even when the PIN is still valid.
            if (await sessionManager.IsPinLoginValidAsync() && !isUserInitiated)
            {
                // if current page isn't the pin entry page, navigate to it
                if (!(Prism.Common.PageUtilities.GetCurrentPage(App.Current.MainPage) is PinEntryPage))
                {
                    // The check above keeps repeated timeouts from stacking a second PIN page on
                    // top of the first.
                    await navigationService.PushModalAsync<PinEntryPage>();
                }
            }
            else
            {
                // mark session ended
                sessionManager.EndTrackSession();

                // determine current page
                string currentPage = navigationService.GetNavigationUriPath().Split('/').Last();

                // The last segment of the navigation path is compared with the login page name,
                // which avoids resetting the stack when the login page is already showing.
                if (currentPage != nameof(LoginPage))
                {
                    await navigationService.ResetStackAndNavigateToAsync<LoginPage>();
                }

                // The Logout message is sent whether or not navigation happened, so listeners
                // always see the reason, which may be null.
                MessagingCenter.Send(sender, AppConstants.MessagingCenter.LogoutMessage, logoutReason);
            }
        }

        /// <summary>
        /// Set current host and navigate to the rooms page.
        /// </summary>
        /// <param name="appNavigationService">The app navigation service.</param>
        /// <param name="hostEnvironment">The host / environment to switch to.</param>
        /// <param name="secureStorageService">The secure storage service.</param>
        /// <param name="flyoutMenuService">The flyout menu service.</param>
        /// <returns>The task.</returns>
        public static async Task SetCurrentHostAndNavigateToRoomsPage(IAppNavigationService appNavigationService, TargetHostEnvironment hostEnvironment, ISecureStorageService secureStorageService, IFlyoutMenuService flyoutMenuService)
        {
            Ensure.That(hostEnvironment, nameof(hostEnvironment)).IsNotNull();

            // switch to chatroom's host / environment.
            await secureStorageService.Set(AppConstants.SecureStorage.TargetHost, Newtonsoft.Json.JsonConvert.SerializeObject(hostEnvironment));
            // The host is stored in secure storage before the flyout and navigation switch to it,
            // so the rooms page reads the new host when it loads.
            await flyoutMenuService.SetHost(hostEnvironment);
            // clear navigation stack and navigate to rooms page.
            await appNavigationService.ResetStackAndNavigateToAsync<RoomsPage>();
        }

        /// <summary>
        /// Set current host and navigate from chat room selection page to messages page.
        /// </summary>
        /// <param name="chatRoomId">The room to navigate to.</param>
        /// <param name="targetHostIdentifier">The target identifier (with appended "A" or "B" specifying host).</param>
        /// <param name="appNavigationService">The app navigation service.</param>
        /// <param name="secureStorageService">The secure storage service.</param>
        /// <param name="targetHostEnvironmentService">The target host environment service.</param>
        /// <param name="flyoutMenuService">The flyout menu service.</param>
        /// <returns>The task.</returns>
        public static async Task SetCurrentHostAndNavigateToMessagesPage(Guid chatRoomId, string targetHostIdentifier, IAppNavigationService appNavigationService, ISecureStorageService secureStorageService, ITargetHostEnvironmentService targetHostEnvironmentService, IFlyoutMenuService flyoutMenuService)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNotDefault();
            Ensure.That(targetHostIdentifier, nameof(targetHostIdentifier)).IsNotNullOrEmpty();
            Ensure.That(appNavigationService, nameof(appNavigationService)).IsNotNull();
            Ensure.That(secureStorageService, nameof(secureStorageService)).IsNotNull();
            Ensure.That(targetHostEnvironmentService, nameof(targetHostEnvironmentService)).IsNotNull();

            // get chatroom's host / environment.
            var hostEnvironment = await targetHostEnvironmentService.GetTargetHostEnvironmentByIdentifierAsync(targetHostIdentifier);

            // An identifier with no matching host leaves the app where it is and does not
            // navigate.
            if (hostEnvironment != null)
            {
                if (string.IsNullOrEmpty(hostEnvironment.HostLogoPath))
                {
                    // The logo path is not stored in the database, so it is filled in before the
                    // host is stored and shown.
                    hostEnvironment.HostLogoPath = targetHostEnvironmentService.GetHostLogoPath(hostEnvironment);
                }

                // switch to chatroom's host / environment.
                await secureStorageService.Set(AppConstants.SecureStorage.TargetHost, Newtonsoft.Json.JsonConvert.SerializeObject(hostEnvironment));
                // The stack is rebuilt as rooms page then messages page, so back navigation from
                // the room lands on that host's room list.
                await flyoutMenuService.SetHost(hostEnvironment);
                // clear navigation stack and navigate to messages page.
                await appNavigationService.ResetStackAndNavigateToAsync<MessagesPage, ChatRoomNavigationData>(nameof(RoomsPage), new ChatRoomNavigationData() { RoomId = chatRoomId });
            }
        }
    }
}
