/*
 * Drives the flyout menu: it shows the host name and logo, toggles the rooms and host-selection
 * entries, navigates by path on a reset stack, and logs out. It derives from BindableBase rather
 * than BaseViewModel, so it subscribes to ClearHostMessage itself in the constructor and gets no
 * auto-logout subscription.
 */
using brataVik.Constants;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using MvvmHelpers.Commands;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
    public class FlyoutMenuPageViewModel : BindableBase, IInitialize
    {
        private readonly IFlyoutMenuService _flyoutMenuService;
        private string _hostName;
        private string _hostLogoPath;
        private bool _isSelectHostPageVisible;
        private bool _isRoomsPageVisible;

        public DelegateCommand<string> NavigateCommand { get; }
        public AsyncCommand LogOutCommand { get; }

        public string HostName
        {
            get => _hostName;
            set => SetProperty(ref _hostName, value);
        }

        public string HostLogoPath
        {
            get => _hostLogoPath;
            set => SetProperty(ref _hostLogoPath, value);
        }

        public bool IsRoomsPageVisible
        {
            get => _isRoomsPageVisible;
            set => SetProperty(ref _isRoomsPageVisible, value);
        }

        public bool IsSelectHostPageVisible
        {
            get => _isSelectHostPageVisible;
            set => SetProperty(ref _isSelectHostPageVisible, value);
        }

        public FlyoutMenuPageViewModel(
            IAppNavigationService appNavigationService,
            IDataDeleter dataDeleter,
            INotificationRegistrationService notificationRegistrationService,
            IFlyoutMenuService flyoutMenuService)
        {
            _flyoutMenuService = flyoutMenuService;

            // The command parameter is a navigation path; resetting the stack means the target
            // page replaces the current history.
            NavigateCommand = new DelegateCommand<string>(async (string path) => await appNavigationService.ResetStackAndNavigateToAsync(path));

            // Clearing the host blanks its name and logo and hides the rooms entry, while
            // IsSelectHostPageVisible keeps its value.
            MessagingCenter.Subscribe<object>(this, AppConstants.MessagingCenter.ClearHostMessage, sender =>
            {
                HostName = string.Empty;
                HostLogoPath = string.Empty;
                IsRoomsPageVisible = false;
            });

            // Manual logout passes true and no error message, unlike the auto-logout path in
            // BaseViewModel, which passes false and the received error.
            LogOutCommand = new AsyncCommand(async () => await this.ExecuteLogout(appNavigationService, dataDeleter, notificationRegistrationService, true, null));
        }

        /// <summary>
        /// Because this method is async void, Prism's call returns before the data arrives; the
        /// four properties are filled once the service call completes.
        /// </summary>
        public async void Initialize(INavigationParameters parameters)
        {
            var data = await _flyoutMenuService.Get();

            HostName = data.HostNameType;
            HostLogoPath = data.HostLogoPath;
            IsRoomsPageVisible = data.IsRoomPageVisible;
            IsSelectHostPageVisible = data.IsSelectHostPageVisible;
        }
    }
}
