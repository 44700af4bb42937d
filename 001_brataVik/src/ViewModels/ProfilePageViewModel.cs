/*
 * Backs the profile page: it shows the logged-in user, a log-out command, and two switches for
 * including training environments and for PIN sign-in. Initialize loads the user, and
 * ResetSwitches sets both switches from stored state. The switch commands read the toggle
 * properties, so they rely on the binding having already written the new value. Turning the
 * environment switch off while the current site is marked as training clears the stored host,
 * unsets it in the flyout menu and broadcasts ClearHostMessage. The PIN switch either opens PIN
 * setup or deletes the PIN, depending on whether a PIN already exists.
 */
using System;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using brataVik.Views.RegistrationLogin;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Contact = brataVik.Models.Contact;

namespace brataVik.ViewModels
{
	public class ProfilePageViewModel : BaseViewModel
	{
		private readonly IAuthenticationService _authenticationService;
		private readonly IDataDeleter _dataDeleter;
		private readonly IAppNavigationService _navigationService;
		private readonly IPinService _pinService;
		private readonly IFlyoutMenuService _flyoutMenuService;
		private Contact _currentUser;
		private bool _isEnvironmentSwitchToggled;
		private bool _isPinAuthSwitchToggled;

		public ProfilePageViewModel(IAuthenticationService authenticationService,
			IAppNavigationService appNavigationService, IDataDeleter dataDeleter,
			INotificationRegistrationService notificationRegistrationService, IFlyoutMenuService flyoutMenuService,
			IDialogService dialogService, IPinService pinService) : base(appNavigationService)
		{
			_flyoutMenuService = EnsureArg.IsNotNull(flyoutMenuService, nameof(flyoutMenuService));
			// This service is checked but not kept in a field, and dialogService is handled the
			// same way; both are captured by the log-out lambda below.
			EnsureArg.IsNotNull(notificationRegistrationService, nameof(notificationRegistrationService));

			_authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
			_dataDeleter = EnsureArg.IsNotNull(dataDeleter, nameof(dataDeleter));
			EnsureArg.IsNotNull(dialogService, nameof(dialogService));
			_navigationService = EnsureArg.IsNotNull(appNavigationService, nameof(appNavigationService));
			_pinService = EnsureArg.IsNotNull(pinService, nameof(pinService));

			EnvironmentSwitchCommand = new Command(SetEnvironmentSwitch);

			PinAuthSwitchCommand = new AsyncCommand(SetPinAuthSwitch);

			Title = "Profile";

			LogOutCommand = new AsyncCommand(async () =>
			{
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					var choice = await dialogService.ShowLogOutPromptAsync();
					// Network access is checked again after the prompt, so log-out does not start
					// if access was lost while the dialog was open.
					if (choice && Connectivity.NetworkAccess == NetworkAccess.Internet)
					{
						await NavigationHelpers.ExecuteLogout(this, AppNavigationService, _dataDeleter,
							notificationRegistrationService, true);
					}
				}
			});
		}

		public bool IsEnvironmentSwitchToggled
		{
			get => _isEnvironmentSwitchToggled;
			set => SetProperty(ref _isEnvironmentSwitchToggled, value);
		}

		public bool IsPinAuthSwitchToggled
		{
			get => _isPinAuthSwitchToggled;
			set => SetProperty(ref _isPinAuthSwitchToggled, value);
		}

		public Contact CurrentUser
		{
			get => _currentUser;
			set => SetProperty(ref _currentUser, value);
		}

		public AsyncCommand LogOutCommand { get; }
		public Command EnvironmentSwitchCommand { get; }
		public AsyncCommand PinAuthSwitchCommand { get; }

		public async Task Initialize()
		{
			var currentUser = await _authenticationService.GetLoggedInUser();
			// The user is fetched off the main thread, and only the bound property assignment runs
			// on it.
			await MainThread.InvokeOnMainThreadAsync(() => CurrentUser = currentUser);
		}

		public void SetEnvironmentSwitch()
		{
			// The new toggle value is written to preferences first, so ResetSwitches reads it back
			// the next time the page is shown.
			Preferences.Set(AppConstants.UserPreferences.IncludeTrainingEnvironments, IsEnvironmentSwitchToggled);
			
			// This is a fail-safe switch off just in case if the toggle does not successfully register the preference
			// when toggling off the training sites more than likely the user is not in training site now but UI wise we should switch training 
			// site off when it us toggled off at profile level first of all
			if (!IsEnvironmentSwitchToggled && Application.Current.Properties.TryGetValue(AppConstants.ApplicationProperties.SiteTypeTraining, out var siteTypeTraining) && (bool)siteTypeTraining)
			{
				// Three steps clear the host: the stored target host is deleted, the flyout menu
				// drops it, and subscribers are told through MessagingCenter.
				_dataDeleter.DeleteTargetHostEnvironment();
				
				_flyoutMenuService.UnsetHost();

				MessagingCenter.Send<object>(this, AppConstants.MessagingCenter.ClearHostMessage);
			}
		}

		/// <summary>
		/// Both switches are set from stored state rather than from the last UI value: the
		/// preference defaults to false, and the PIN state is asked of the PIN service.
		/// </summary>
		public async Task ResetSwitches()
		{
			var includeTrainingEnvironments = Preferences.Get(AppConstants.UserPreferences.IncludeTrainingEnvironments, false);
			var isPinEnabled = await _pinService.IsPinEnabled();

			IsEnvironmentSwitchToggled = includeTrainingEnvironments;
			IsPinAuthSwitchToggled = isPinEnabled;
		}

		public async Task SetPinAuthSwitch()
		{
			var pinEnabled = await _pinService.IsPinEnabled();

			// Only a mismatch between the switch and the stored PIN acts. On with no PIN opens
			// PinSetupPage, and off with a PIN deletes it. Matching states, as right after
			// ResetSwitches, do nothing.
			if (IsPinAuthSwitchToggled && pinEnabled == false)
			{
				await _navigationService.NavigateToAsync<PinSetupPage>();
			}
			else if(!IsPinAuthSwitchToggled && pinEnabled)
			{
				_pinService.DeletePin();
			}
		}
	}
}
