/*
 * Backs an About screen that shows the app version, build time and environment, counts of stored
 * chat rooms and messages, and three editable inactivity timeouts in minutes. The constructor
 * reads the version and build time from the debug-info service, the environment from AppSettings,
 * and the three timeouts from the configurable settings service. Each timeout goes through the
 * same cycle: an Edit command turns on its edit-mode flag, the bound minutes property takes the
 * user's entry, and the Save command hands that entry to the settings service, which accepts or
 * rejects it. The counts are not loaded by the constructor; UpdateStatistics must be called to
 * fill them.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using EnsureThat;
using brataVik.Enum;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Views;
using Microsoft.Extensions.Options;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
    public class AboutPageViewModel : BaseViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly IConfigurableAppSettingsService _configurableAppSettingsService;
        private readonly IChatRoomService _chatRoomService;
        private readonly IChatMessageService _chatMessageService;
        private int _totalChatRooms;
        private int _totalChatMessages;
        private bool _showDiagnosticInfo;
        private int _autoLogoutInactivityTimeMinutes;
        /// <summary>
        /// Each edit-mode flag is set true by its Edit command and set false only after a
        /// successful save, so a rejected value leaves the editor open for correction.
        /// </summary>
        private bool _autoLogoutInactivityTimeEditMode;
        private int _pinAutoLogoutInactivityTimeMinutes;
        private bool _pinAutoLogoutInactivityTimeEditMode;
        private int _pinInactivityTimeMinutes;
        private bool _pinInactivityEditMode;
        public string SystemVersion { get; }
        public string LastBuildTime { get; }

        public string Environment { get; }

        public int TotalChatRooms
        {
            get => _totalChatRooms;
            set => SetProperty(ref _totalChatRooms, value);
        }

        public int TotalChatMessages
        {
            get => _totalChatMessages;
            set => SetProperty(ref _totalChatMessages, value);
        }

        public int AutoLogoutInactivityTimeMinutes
        {
            get => _autoLogoutInactivityTimeMinutes;
            set => SetProperty(ref _autoLogoutInactivityTimeMinutes, value);
        }

        public bool AutoLogoutInactivityTimeEditMode
        {
            get => _autoLogoutInactivityTimeEditMode;
            set => SetProperty(ref _autoLogoutInactivityTimeEditMode, value);
        }

        public int PinAutoLogoutInactivityTimeMinutes
        {
            get => _pinAutoLogoutInactivityTimeMinutes;
            set => SetProperty(ref _pinAutoLogoutInactivityTimeMinutes, value);
        }

        public bool PinAutoLogoutInactivityTimeEditMode
        {
            get => _pinAutoLogoutInactivityTimeEditMode;
            set => SetProperty(ref _pinAutoLogoutInactivityTimeEditMode, value);
        }
        
        public int PinInactivityTimeMinutes
        {
            get => _pinInactivityTimeMinutes;
            set => SetProperty(ref _pinInactivityTimeMinutes, value);
        }

        public bool PinInactivityTimeEditMode
        {
            get => _pinInactivityEditMode;
            set => SetProperty(ref _pinInactivityEditMode, value);
        }

        /// <summary>
        /// Fixed in the constructor: true only when the configured environment parses to
        /// Development or Qa.
        /// </summary>
        public bool ShowDiagnosticInfo
        {
            get => _showDiagnosticInfo;
            set => SetProperty(ref _showDiagnosticInfo, value);
        }

        public ICommand SendDebugInfoCommand { get; protected set; }
 
        public ICommand LicensesCommand { get; protected set; }

        public ICommand PrivacyPolicyCommand { get; protected set; }

        public ICommand EndUserLicenseAgreementCommand { get; protected set; }

        public ICommand SaveAutoLogoutInactivityTimeCommand { get; protected set; }
        public ICommand EditAutoLogoutInactivityTimeCommand { get; protected set; }
        public ICommand SavePinAutoLogoutInactivityTimeCommand { get; protected set; }
        public ICommand EditPinAutoLogoutInactivityTimeCommand { get; protected set; }
        public ICommand SavePinInactivityTimeCommand { get; protected set; }
        public ICommand EditPinInactivityTimeCommand { get; protected set; }

        public AboutPageViewModel(
            IDebugInfoService debugInfoService,
            IChatRoomService chatRoomService,
            IChatMessageService chatMessageService,
            IOptions<AppSettings> appSettings,
            IAppNavigationService appNavigationService, 
            IConfigurableAppSettingsService configurableAppSettingsService, 
            IDialogService dialogService)
            : base(appNavigationService)
        {
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            _configurableAppSettingsService = EnsureArg.IsNotNull(configurableAppSettingsService, nameof(configurableAppSettingsService));
            _chatRoomService = EnsureArg.IsNotNull(chatRoomService, nameof(chatRoomService));
            _chatMessageService = EnsureArg.IsNotNull(chatMessageService, nameof(chatMessageService));

            EnsureArg.IsNotNull(debugInfoService, nameof(debugInfoService));
            Ensure.That(appSettings, nameof(appSettings)).IsNotNull();

            // The debug-info service is captured by this lambda rather than stored in a field,
            // since nothing else in the class uses it after construction.
            SendDebugInfoCommand = new Command(async () => await debugInfoService.SendDebugInfo());
            LicensesCommand = new Command(async () => await AppNavigationService.NavigateToAsync<LicensesPage>());
            // Both link commands take the target URL as their command parameter; new Uri throws if
            // that parameter is null or not an absolute URI.
            PrivacyPolicyCommand = new Command<string>((string url) => Launcher.OpenAsync(new Uri(url)));
            EndUserLicenseAgreementCommand = new Command<string>((string url) => Launcher.OpenAsync(new Uri(url)));
            SaveAutoLogoutInactivityTimeCommand = new Command(SetAutoLogoutInactivityTime);
            EditAutoLogoutInactivityTimeCommand = new Command(EditAutoLogoutInactivityTime);
            SavePinAutoLogoutInactivityTimeCommand = new Command(SetPinAutoLogoutInactivityTime);
            EditPinAutoLogoutInactivityTimeCommand = new Command(EditPinAutoLogoutInactivityTime);
            SavePinInactivityTimeCommand = new Command(SetPinInactivityTime);
            EditPinInactivityTimeCommand = new Command(EditPinInactivityTime);

            // A null version or build time becomes an empty string, so bindings show blank text
            // rather than null.
            SystemVersion = debugInfoService.GetAppVersion() ?? "";
            LastBuildTime = debugInfoService.GetLastBuildDateTime() ?? "";

            Title = "About";
            Environment = appSettings.Value.Environment;
            // The three timeouts are read here once; later changes come only from the Save methods
            // below.
            AutoLogoutInactivityTimeMinutes = _configurableAppSettingsService.Get().AutoLogoutDelay;
            PinAutoLogoutInactivityTimeMinutes = _configurableAppSettingsService.Get().PinAutoLogoutDelay;
            PinInactivityTimeMinutes = _configurableAppSettingsService.Get().PinTriggerDelay;
            // Enum.Parse throws if Environment is null or names no EnvironmentType member, and by
            // default the match is case-sensitive, so such a configuration makes construction
            // fail.
            var result = System.Enum.Parse<EnvironmentType>(Environment);
            ShowDiagnosticInfo = result == EnvironmentType.Development || result == EnvironmentType.Qa;
        }

        /// <summary>
        /// Awaits the room count and then the message count one after the other; each assignment
        /// raises a property change for its bound label.
        /// </summary>
        public async Task UpdateStatistics()
        {
            TotalChatRooms = await _chatRoomService.CountAllAsync();
            TotalChatMessages = await _chatMessageService.CountAsync();
        }

        /// <summary>
        /// The settings service returns a result with Success and Value. On failure a dialog is
        /// shown and result.Value is written back into the bound property, replacing the rejected
        /// entry, while edit mode stays on. On success a re-login notice is shown and edit mode
        /// turns off. The 2–120 range appears only in the message text; the check itself happens in
        /// the service.
        /// </summary>
        public void SetAutoLogoutInactivityTime()
        {
            var result = _configurableAppSettingsService.SetAutoLogoutDelayTime(AutoLogoutInactivityTimeMinutes);

            if (!result.Success)
            {
                _dialogService.ShowErrorAsync("Invalid Auto Logout Inactivity Time", "Value should be between 2 and 120.", "OK");
                AutoLogoutInactivityTimeMinutes = result.Value;
                
                return;
            }

            _dialogService.ShowErrorAsync("Attention", "Please re-login for the new auto logout inactivity time to take effect.", "OK");
            AutoLogoutInactivityTimeEditMode = false;
        }
        
        /// <summary>
        /// Follows the same save pattern as SetAutoLogoutInactivityTime, but this setting is tied
        /// to the PIN auto-logout time. The error text quotes the current
        /// PinAutoLogoutInactivityTimeMinutes; for example, with 30 it reads "less than 30".
        /// </summary>
        public void SetPinInactivityTime()
        {
            var result = _configurableAppSettingsService.SetPinTriggerDelayTime(PinInactivityTimeMinutes);

            if (!result.Success)
            {
                _dialogService.ShowErrorAsync(
                    "Invalid PIN Trigger Time",
                    $"Value should be between 2 and 120 and less than {PinAutoLogoutInactivityTimeMinutes}.",
                    "OK");
                PinInactivityTimeMinutes = result.Value;

                return;
            }

            _dialogService.ShowErrorAsync("Attention", "Please re-login for the new pin inactivity time to take effect.", "OK");
            PinInactivityTimeEditMode = false;
        }

        /// <summary>
        /// The mirror of SetPinInactivityTime. Here the error text quotes the current
        /// PinInactivityTimeMinutes as the lower bound, with an upper limit of 1440 instead of 120.
        /// </summary>
        public void SetPinAutoLogoutInactivityTime()
        {
            var result = _configurableAppSettingsService.SetPinAutoLogoutDelayTime(PinAutoLogoutInactivityTimeMinutes);

            if (!result.Success)
            {
                _dialogService.ShowErrorAsync(
                    "Invalid PIN Auto Logout Inactivity Time",
                    $"Value should be between 2 and 1440 and greater than {PinInactivityTimeMinutes}.",
                    "OK");
                PinAutoLogoutInactivityTimeMinutes = result.Value;

                return;
            }

            _dialogService.ShowErrorAsync("Attention", "Please re-login for the new PIN auto logout inactivity time to take effect.", "OK");
            PinAutoLogoutInactivityTimeEditMode = false;
        }

        /// <summary>
        /// The Edit methods only switch on the matching edit-mode flag; the value stays in its
        /// bound property until saved.
        /// </summary>
        public void EditPinInactivityTime()
        {
            PinInactivityTimeEditMode = true;
        }

        public void EditPinAutoLogoutInactivityTime()
        {
            PinAutoLogoutInactivityTimeEditMode = true;
        }

        public void EditAutoLogoutInactivityTime()
        {
            AutoLogoutInactivityTimeEditMode = true;
        }
    }
}
