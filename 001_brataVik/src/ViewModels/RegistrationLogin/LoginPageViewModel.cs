/*
 * Drives the login page. It validates username, password and country locally, authenticates
 * against the server, stores the host environments the account may use and decides where to go
 * next. A loading popup is pushed for the server call, and each login path pops it before
 * returning. After success the access list drives navigation: a pending push notification for one
 * of those hosts comes first, then several hosts go to host selection, one host goes straight to
 * its rooms, and none shows a no-access popup. Device registration for push notifications is
 * started without awaiting, and a continuation only logs a failure. From construction until
 * Destroy the view model listens for logout messages through MessagingCenter.
 */
using EnsureThat;
using Microsoft.Extensions.Logging;
using Rg.Plugins.Popup.Services;
using brataVik.Constants;
using brataVik.DTO;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Exceptions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Views;
using brataVik.Views.RegistrationLogin;
using MvvmHelpers;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using brataVik.Validation;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

namespace brataVik.ViewModels.RegistrationLogin
{
    public class LoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// A concrete class rather than an interface. It starts a fresh login before the request
        /// and begins session tracking after a successful one.
        /// </summary>
        private readonly SessionManager _sessionManager;
        private readonly IFlyoutMenuService _flyoutMenuService;
        private readonly IDownloadService _downloadService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IAuthenticationService _authenticationService;
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;
        private readonly IChatCommandService _chatCommandService;
        private readonly INotificationRegistrationService _notificationRegistrationService;
        private readonly IDialogService _dialogService;
        private readonly IPushNotificationActionService _pushNotificationActionService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _username;

        public ValidatableObject<string> Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        private ValidatableObject<string> _password;

        public ValidatableObject<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private ValidatableObject<EnumItem> _country;

        public ValidatableObject<EnumItem> Country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        private bool _isValid;

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        private string _errorText;

        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        private Type _countryType;

        public new Type CountryType
        {
            get => _countryType;
            set => SetProperty(ref _countryType, value);
        }

        #region --- Validation Commands ---
        /// <summary>
        /// Bound by the view to check one field at a time; they are assigned once, in
        /// SetValidationCommands.
        /// </summary>
        public Command ValidateUsernameCommand { get; set; }
        public Command ValidatePasswordCommand { get; set; }
        public Command ValidateCountryCommand { get; set; }
        #endregion

        public Command AuthenticateAndNavigateCommand { get; }
        public Command NavigateToRegistrationCommand { get; }

        public Command NavigateToForgotPasswordCommand { get; }
        public Command NavigateToEULACommand { get; }
        public Command NavigateToPrivacyPolicyCommand { get; }

        public LoginPageViewModel(
            IAppNavigationService appNavigationService,
            IAuthenticationService authenticationService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IChatCommandService chatCommandService,
            INotificationRegistrationService notificationRegistrationService,
            IDialogService dialogService,
            ISecureStorageService secureStorageService,
            IDownloadService downloadService,
            IFlyoutMenuService flyoutMenuService,
            IPushNotificationActionService pushNotificationActionService,
            SessionManager sessionManager) : base(appNavigationService)
        {
            _sessionManager = EnsureArg.IsNotNull(sessionManager, nameof(sessionManager));
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));

            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
            _chatCommandService = EnsureArg.IsNotNull(chatCommandService, nameof(chatCommandService));
            _notificationRegistrationService = EnsureArg.IsNotNull(notificationRegistrationService, nameof(notificationRegistrationService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _downloadService = EnsureArg.IsNotNull(downloadService, nameof(downloadService));
            _flyoutMenuService = EnsureArg.IsNotNull(flyoutMenuService, nameof(flyoutMenuService));
            _pushNotificationActionService = EnsureArg.IsNotNull(pushNotificationActionService, nameof(pushNotificationActionService));

            AuthenticateAndNavigateCommand = new Command(async () => await Login());
            NavigateToRegistrationCommand = new Command(async () => await Register());
            NavigateToForgotPasswordCommand = new Command(async () => await ForgotPassword());
            // Each legal page opens through the Xamarin.Essentials Launcher, outside the app's own
            // navigation stack.
            NavigateToEULACommand = new Command(async () => await Launcher.OpenAsync("https://mobile-app.example/eula"));
            NavigateToPrivacyPolicyCommand = new Command(async () => await Launcher.OpenAsync("https://mobile-app.example/privacy-policy"));

            _logger = LoggingHelper.Log();

            CountryType = typeof(Country);

            SetValidationCommands();
            AddValidations();

            // The subscription made here is removed in Destroy.
            SubscribeToSystemMessages();
        }

        private async Task Login()
        {
            // Local validation stops at the first failing field. No request is sent, and later
            // fields keep their previous error state.
            if (!ValidateLocally())
            {
                return;
            }

            // Associate events with individual USERS instead
            Microsoft.AppCenter.AppCenter.SetUserId(Username.Value);

            _sessionManager.InitiateLogin(); // Initiate a fresh new login

            // Pushed with animation. Each exit below must pop it, which is why the no-access
            // branch pops before it pushes its own popup.
            await PopupNavigation.Instance.PushAsync(new LoadingIndicatorPage(), true);

            // The country picker's EnumItem value is cast back to the Country enum for the
            // request.
            ApiResponseData<AuthenticationResponseData> response = HandleResponse(await _authenticationService.Authenticate(Username.Value, Password.Value,
                    (Country)Country.Value.Value));

            //In case Authentication response is null OR has an Exception error, the below operation gets cancelled
            if (!IsError)
            {
                _logger.LogDebug($"Logging in user: {Username}");

                // The form is emptied before navigating away, so a return to this page shows blank
                // fields.
                ClearControls();

                // A null access list skips navigation and device registration and only starts
                // session tracking. An empty list instead falls through to the no-access branch.
                if (response.Data.TargetHostClientAccesses != null)
                {
                    // Logos are checked and downloaded for every host before the hosts are saved
                    // and the flyout menu is built from them.
                    List<TargetHostEnvironment> allTargetHostEnvironments = await GetTargetHostEnvironments(response.Data.TargetHostClientAccesses);
                    await _targetHostEnvironmentService.AddAllAsync(allTargetHostEnvironments);

                    _flyoutMenuService.Initialize(allTargetHostEnvironments);

                    PushNotificationData pushNotificationContext = _pushNotificationActionService.GetPushNotificationContext();

                    // A pending notification counts only if it targets one of the hosts in this
                    // response. For example, a notification for a host the account no longer has
                    // falls through to the host-count branches.
                    bool pushNotificationContextExists = pushNotificationContext != null && response.Data.TargetHostClientAccesses.Any(x => x.TargetIdentifier == pushNotificationContext.TargetIdentifier);

                    if (pushNotificationContextExists)
                    {
                        // The update result decides again. If it is false, navigation follows the
                        // host count and the stored context is not cleared.
                        pushNotificationContextExists = await _pushNotificationActionService.UpdatePushNotificationMessagesData(pushNotificationContext);
                    }

                    if (pushNotificationContextExists)
                    {
                        await NavigationHelpers.SetCurrentHostAndNavigateToMessagesPage(pushNotificationContext.ChatRoomId, pushNotificationContext.TargetIdentifier, AppNavigationService,
                            _secureStorageService, _targetHostEnvironmentService, _flyoutMenuService);

                        _pushNotificationActionService.ClearPushNotificationContext();
                    }
                    else if (response.Data.TargetHostClientAccesses.Count > 1)
                    {
                        // With several hosts the stack is reset, and the user picks one on
                        // SelectHostPage.
                        await AppNavigationService.ResetStackAndNavigateToAsync<SelectHostPage>();
                    }
                    else if (response.Data.TargetHostClientAccesses.Count == 1)
                    {
                        // The list holds one environment per access in the same order, so First is
                        // the single host. Its logo path is resolved here because
                        // GetTargetHostEnvironments leaves HostLogoPath unset.
                        TargetHostEnvironment targetHostEnvironment = allTargetHostEnvironments.First();
                        targetHostEnvironment.HostLogoPath = _targetHostEnvironmentService.GetHostLogoPath(targetHostEnvironment);

                        await NavigationHelpers.SetCurrentHostAndNavigateToRoomsPage(AppNavigationService, targetHostEnvironment, _secureStorageService, _flyoutMenuService);
                    }
                    else
                    {
                        // With zero hosts, the loading popup is replaced by NoAccessPage and the
                        // method returns early. This skips device registration and session
                        // tracking.
                        await PopupNavigation.Instance.PopAsync(true);
                        await PopupNavigation.Instance.PushAsync(new NoAccessPage());
                        return;
                    }

                    // Register Push Notifications
                    _notificationRegistrationService.RegisterDevice().ContinueWith(t => ErrorManagementService.LogException(_logger, t.Exception, LogLevel.Critical),
                        TaskContinuationOptions.OnlyOnFaulted);
                }

                // Runs after every non-error login except the early no-access return, including
                // when the access list is null.
                await _sessionManager.StartTrackSession();
            }

            // Removes the loading popup on the error path, and after navigation on the success
            // path.
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Resets all three fields and replaces their error lists with new empty lists, so no
        /// validation message from this attempt stays visible.
        /// </summary>
        private void ClearControls()
        {
            Username.Value = string.Empty;
            Password.Value = string.Empty;
            Country.Value = null;

            Username.Errors = new List<string>();
            Password.Errors = new List<string>();
            Country.Errors = new List<string>();
        }

        private async Task Register()
        {
            await AppNavigationService.NavigateToAsync<PreRegistrationPage>();
        }

        private async Task ForgotPassword()
        {
            await AppNavigationService.NavigateToAsync<ForgotPasswordPage>();
        }

        /// <summary>
        /// Builds one environment per access, in input order. Logo checks run one at a time, each
        /// awaited before the next host. An access without a LogoHash gets no logo check at all.
        /// </summary>
        private async Task<List<TargetHostEnvironment>> GetTargetHostEnvironments(IEnumerable<TargetHostClientAccess> targetHostClientAccesses)
        {
            List<TargetHostEnvironment> targetHostEnvironments = new List<TargetHostEnvironment>();

            foreach (TargetHostClientAccess targetHostClientAccess in targetHostClientAccesses)
            {
                TargetHostEnvironment targetHostEnvironment = new TargetHostEnvironment
                {
                    TargetIdentifier = targetHostClientAccess.TargetIdentifier,
                    ClientId = targetHostClientAccess.ClientId,
                    HostName = targetHostClientAccess.HostName,
                    HostId = targetHostClientAccess.HostId,
                    SiteType = targetHostClientAccess.SiteType
                };

                if (!string.IsNullOrEmpty(targetHostClientAccess.LogoHash))
                {
                    await DownloadLatestHostLogo(targetHostClientAccess);
                }

                targetHostEnvironments.Add(targetHostEnvironment);
            }

            return targetHostEnvironments;
        }

        /// <summary>
        /// Keeps a local SVG copy of each host logo in the pictures folder, named after the host
        /// id; host id 42, for example, maps to 42.svg. If the local file's hash matches the
        /// server's LogoHash, ignoring case, the method returns without downloading.
        /// </summary>
        private async Task DownloadLatestHostLogo(TargetHostClientAccess targetHostClientAccess)
        {
            EnsureArg.IsNotNull(targetHostClientAccess, nameof(targetHostClientAccess));

            string hostLogoFileName = $"{targetHostClientAccess.HostId}.svg";

            string hostLogoFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), hostLogoFileName);

            if (!string.IsNullOrEmpty(hostLogoFilePath) && File.Exists(hostLogoFilePath))
            {
                string hostLogoFileHash = StringHelpers.ComputeFileHash(hostLogoFilePath);
                // An empty hash from the helper counts as a mismatch, so the check goes on to the
                // bundled logo.
                if (!string.IsNullOrEmpty(hostLogoFileHash) &&
                    hostLogoFileHash.Equals(targetHostClientAccess.LogoHash, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            // Compares against the bundled resource of the same name; download happens when no
            // logo is bundled or the bundled one's hash differs from the server's.
            string blankHostLogoFileHash = StringHelpers.ComputeFileHash("brataVik.Images.Logos." + hostLogoFileName, true);
            if (string.IsNullOrEmpty(blankHostLogoFileHash) || !blankHostLogoFileHash.Equals(targetHostClientAccess.LogoHash, StringComparison.OrdinalIgnoreCase))
            {
                // The download is keyed by the host id as a string.
                await _downloadService.DownloadLatestLogoFromS3(targetHostClientAccess.HostId.ToString());
            }
        }

        private void SubscribeToSystemMessages()
        {
            // The async handler runs for each logout message. A null or empty reason shows no
            // dialog.
            MessagingCenter.Subscribe<object, string>(this, AppConstants.MessagingCenter.LogoutMessage, async (sender, logoutReason) =>
            {
                if (!string.IsNullOrEmpty(logoutReason))
                {
                    // A reason that contains the incompatible-version error text, in any letter
                    // case, offers an app update instead of showing the raw reason.
                    if (logoutReason.Contains(HubConstants.ApiErrors.IncompatibleVersion, StringComparison.OrdinalIgnoreCase))
                    {
                        await _dialogService.ShowAppUpdateAsync();
                    }
                    else
                    {
                        await _dialogService.ShowErrorAsync("You have been logged out", logoutReason);
                    }
                }
            });
        }

        /// <summary>
        /// Runs the base cleanup first, then removes the logout subscription so this instance no
        /// longer handles logout messages.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            MessagingCenter.Unsubscribe<object, string>(this, AppConstants.MessagingCenter.LogoutMessage);
        }

        private void SetValidationCommands()
        {
            ValidateUsernameCommand = new Command(() => ValidateUsername());
            ValidatePasswordCommand = new Command(() => ValidatePassword());
            ValidateCountryCommand = new Command(() => ValidateCountry());
        }

        private void AddValidations()
        {
            IsValid = true;

            _username = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            _country = new ValidatableObject<EnumItem>();

            // The username must be non-empty and in email format, the password non-empty, and a
            // country must be picked.
            _username.ValidationRules.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = "Username cannot be blank." });
            _username.ValidationRules.Add(new IsValidEmailRule<string>() { ValidationMessage = "Username format is incorrect." });

            _password.ValidationRules.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = "Password is required." });

            _country.ValidationRules.Add(new IsNotNullOrEmptyRule<EnumItem>() { ValidationMessage = "Country is required." });
        }

        private bool ValidateLocally()
        {
            // The && chain stops at the first invalid field, so later fields are not validated on
            // that attempt.
            return ValidateUsername() &&
                   ValidatePassword() &&
                   ValidateCountry();
        }

        private bool ValidateUsername()
        {
            return _username.Validate();
        }

        private bool ValidatePassword()
        {
            return _password.Validate();
        }

        private bool ValidateCountry()
        {
            return _country.Validate();
        }
    }
}
