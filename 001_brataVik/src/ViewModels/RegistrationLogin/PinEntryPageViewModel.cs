/*
 * Checks a six-digit PIN against the one the PIN service has stored. On a match it clears the
 * failure count, starts session tracking and sends the user on. Initialize sends an account with
 * no PIN enabled to PIN setup. Failed attempts are counted in secure storage, and reaching the
 * allowed number triggers an auto-logout, as does cancelling. After a match, navigation prefers a
 * pending push notification for a known host, then going back from an open modal, then host
 * selection or the single stored host.
 */
using System;
using System.Linq;
using EnsureThat;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using brataVik.Constants;
using brataVik.DTO;
using brataVik.Enum;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Views;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Views.RegistrationLogin;

namespace brataVik.ViewModels.RegistrationLogin
{
    public class PinEntryPageViewModel : BasePinPageViewModel
    {
        private readonly IPinService _pinService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IFlyoutMenuService _flyoutMenuService;
        /// <summary>
        /// Holds the same navigation service the base receives as AppNavigationService; the class
        /// uses both names.
        /// </summary>
        private readonly IAppNavigationService _navigationService;
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;
        private readonly IPushNotificationActionService _pushNotificationActionService;
        private readonly SessionManager _sessionManager;
        /// <summary>
        /// Overwritten from secure storage on each failure, so its in-memory value only carries the
        /// count between the read and the write.
        /// </summary>
        private int _attempts;

        public PinEntryPageViewModel(IAppNavigationService appNavigationService,
            ISecureStorageService secureStorageService,
            IFlyoutMenuService flyoutMenuService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IPushNotificationActionService pushNotificationActionService,
            SessionManager sessionManager,
            IPinService pinService) : base(appNavigationService)
        {
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _flyoutMenuService = EnsureArg.IsNotNull(flyoutMenuService, nameof(flyoutMenuService));
            _navigationService = EnsureArg.IsNotNull(appNavigationService, nameof(appNavigationService));
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
            _pushNotificationActionService = EnsureArg.IsNotNull(pushNotificationActionService, nameof(pushNotificationActionService));
            _sessionManager = EnsureArg.IsNotNull(sessionManager, nameof(sessionManager));
            _pinService = EnsureArg.IsNotNull(pinService, nameof(pinService));
        }

        /// <summary>
        /// Only redirects when no PIN is enabled; otherwise the user stays on this page to enter
        /// the PIN.
        /// </summary>
        public async Task Initialize()
        {
            bool isPinEnabled = await _pinService.IsPinEnabled();
            if (!isPinEnabled)
            {
                await _navigationService.NavigateToAsync<PinSetupPage>();
            }
        }

        public override async Task ConfigureOrVerifyPin()
        {
            bool verificationResult = false;
            // Any entry other than exactly six digits returns with no check and no attempt
            // counted.
            if (CurrentFilledPassword.Count != 6)
            {
                return;
            }
            else
            {
                int[] filledPin = new int[6];
                int[] savedPin = new int[6];

                // With no PIN enabled, verificationResult stays false, so the entry is handled as
                // a failed attempt.
                bool isPinEnabled = await _pinService.IsPinEnabled();
                if (isPinEnabled)
                {
                    // Each stored character becomes one digit; "123456", for example, gives
                    // [1,2,3,4,5,6].
                    char[] chars = (await _pinService.GetPin()).ToCharArray();
                    int index = 0;
                    foreach (var item in chars)
                    {
                        savedPin[index] = int.Parse(item.ToString());
                        index++;
                    }
                    // Entered digits are written from the last slot back, so the first item
                    // enumerated becomes the sixth digit. An entry enumerated as 6,5,4,3,2,1
                    // matches a stored "123456".
                    index = 5;
                    foreach (var item in CurrentFilledPassword)
                    {
                        filledPin[index] = item;
                        index--;
                    }
                    // SequenceEqual compares the two arrays element by element, in order.
                    verificationResult = savedPin.SequenceEqual(filledPin);
                }
            }
            if (verificationResult)
            {
                // A correct PIN clears the stored failure count before session tracking starts and
                // navigation runs.
                _secureStorageService.Remove(AppConstants.SecureStorage.PinFailedAttempts);
                await _sessionManager.StartTrackSession();
                await NavigateToAppropriatePage();
            }
            else
            {
                // The entry and its indicators are reset, and the mismatch label is shown, before
                // the counter is updated.
                CurrentFilledPassword.Clear();
                await UpdateVisual_Pin();
                PinMismatchedLabelVisibility = true;
                // The counter is kept in secure storage, so a restart or a new view model goes on
                // from the failures before it; a login with the password starts it again.
                int.TryParse(await _secureStorageService.Get(AppConstants.SecureStorage.PinFailedAttempts), out _attempts);
                // TryParse leaves 0 when nothing is stored, so the first failure stores 1.
                _attempts++;
                await _secureStorageService.Set(AppConstants.SecureStorage.PinFailedAttempts, _attempts.ToString());

                // Compared with ==, so the logout fires on the failure that reaches the limit.
                // With a limit of 3, for example, the third wrong PIN logs the user out.
                if (_attempts == AppConstants.PinAuthentication.NumberOfAttemptsAllowed)
                {
                    _sessionManager.ExecuteAutoLogout(AutoLogoutType.PinInvalidThreshold, "Invalid pin entered. Please sign in with a password.");
                }
            }
        }

        public override async Task ButtonCancel_Tapped()
        {
            // Cancelling the PIN entry logs the user out so they sign in with a password.
            _sessionManager.ExecuteAutoLogout(AutoLogoutType.CancelledPinEntry, "PIN Authentication is cancelled. Please sign in with a password.");
            // Awaits a completed task only so that the async override contains an await.
            await Task.CompletedTask;
        }

        private async Task NavigateToAppropriatePage()
        {
            PushNotificationData pushNotificationContext = _pushNotificationActionService.GetPushNotificationContext();

            var targetHostEnvironments = await _targetHostEnvironmentService.GetAllAsync();

            // Same push-notification rule as at login, but checked against the hosts already saved
            // instead of a fresh server response.
            bool pushNotificationContextExists = pushNotificationContext != null && targetHostEnvironments.Any(x => x.TargetIdentifier == pushNotificationContext.TargetIdentifier);

            if (pushNotificationContextExists)
            {
                pushNotificationContextExists = await _pushNotificationActionService.UpdatePushNotificationMessagesData(pushNotificationContext);
            }

            if (pushNotificationContextExists)
            {
                await NavigationHelpers.SetCurrentHostAndNavigateToMessagesPage(pushNotificationContext.ChatRoomId, pushNotificationContext.TargetIdentifier, AppNavigationService,
                    _secureStorageService, _targetHostEnvironmentService, _flyoutMenuService);

                _pushNotificationActionService.ClearPushNotificationContext();
            }
            else if (Application.Current.NavigationProxy.ModalStack.Count > 0)
            {
                // With any modal open, a correct PIN goes back instead of resetting the stack.
                await _navigationService.GoBackAsync();
            }
            else
            {
                // Any saved host count above zero goes to SelectHostPage, even when there is only
                // one. The host stored as JSON under TargetHost is used only when the host store
                // is empty.
                int hostCount = await _targetHostEnvironmentService.GetCount();
                if (hostCount > 0)
                {
                    await _navigationService.ResetStackAndNavigateToAsync<SelectHostPage>();
                }
                else
                {
                    string targetHostAsJson = await _secureStorageService.Get(AppConstants.SecureStorage.TargetHost);

                    if (!string.IsNullOrEmpty(targetHostAsJson))
                    {
                        TargetHostEnvironment targetHostEnvironment = JsonConvert.DeserializeObject<TargetHostEnvironment>(targetHostAsJson);
                        await NavigationHelpers.SetCurrentHostAndNavigateToRoomsPage(AppNavigationService, targetHostEnvironment, _secureStorageService, _flyoutMenuService);
                    }
                    else
                    {
                        // With neither saved hosts nor a stored target host, the user still lands
                        // on host selection.
                        await _navigationService.ResetStackAndNavigateToAsync<SelectHostPage>();
                    }
                }
            }
        }
    }
}
