/*
 * Shows the user's stored host environments with their unread counts and opens the one picked.
 * Each time the page appears, SetTargetHostEnvironmentsDisplay loads the hosts and drops training
 * hosts unless the preference is on. It then sorts them by name, fills each logo path, asks the
 * hub for each unread count in turn, and swaps in a new collection on the main thread. Between
 * loads, unread count events from the push notification service replace single rows, matched by
 * TargetIdentifier. Picking a host records whether it is a training host in the application
 * properties and hands navigation to NavigationHelpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO;
using brataVik.DTO.Hub;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
    /// <summary>
    /// Lists the user's host environments with their unread counts and switches to the one picked;
    /// training hosts are listed only while the "Display Training Systems" preference is on.
    /// </summary>
    public class SelectHostPageViewModel : BaseViewModel
    {
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;
        private readonly IHubApiService _hubApiService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IFlyoutMenuService _flyoutMenuService;
        private readonly IPushNotificationActionService _pushNotificationActionService;
        private ObservableCollection<TargetHostEnvironment> _targetHostEnvironments;
        private bool _showNoHostsMessage;

        public SelectHostPageViewModel(
            IAppNavigationService appNavigationService,
            ITargetHostEnvironmentService targetHostEnvironmentService,
            IHubApiService hubApiService,
            ISecureStorageService secureStorageService,
            IFlyoutMenuService flyoutMenuService,
            IPushNotificationActionService pushNotificationActionService) : base(appNavigationService)
        {
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _flyoutMenuService = EnsureArg.IsNotNull(flyoutMenuService, nameof(flyoutMenuService));
            _pushNotificationActionService = EnsureArg.IsNotNull(pushNotificationActionService, nameof(pushNotificationActionService));

            SelectHostCommand = new Command<TargetHostEnvironment>(async host => await SelectHost(host));
            Title = "Select daldaNex Environment";

            // Removed in Destroy, so a page that is gone no longer updates its list.
            _pushNotificationActionService.RefreshUnreadMessageCountEvent += OnRefreshUnreadMessageCount;
        }

        public ObservableCollection<TargetHostEnvironment> TargetHostEnvironments
        {
            // Created on first read, so bindings see an empty list rather than null before the
            // first load.
            get => _targetHostEnvironments ?? (_targetHostEnvironments = new ObservableCollection<TargetHostEnvironment>());
            set => SetProperty(ref _targetHostEnvironments, value);
        }

        public bool ShowNoHostsMessage
        {
            get => _showNoHostsMessage;
            set => SetProperty(ref _showNoHostsMessage, value);
        }

        public ICommand SelectHostCommand { get; }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            await SetTargetHostEnvironmentsDisplay();
        }

        public override void Destroy()
        {
            base.Destroy();
            // Pairs with the subscription in the constructor; without it the service's event would
            // keep holding this view model.
            _pushNotificationActionService.RefreshUnreadMessageCountEvent -= OnRefreshUnreadMessageCount;
        }

        /// <summary>
        /// Rebuilds the host list from local storage, with each host's unread count asked from the
        /// hub; a host whose count cannot be fetched keeps the count stored for it.
        /// </summary>
        public async Task SetTargetHostEnvironmentsDisplay()
        {
            // Defaults to false, so training hosts are hidden until the preference has been turned
            // on.
            bool includeTrainingEnvironments = Preferences.Get(AppConstants.UserPreferences.IncludeTrainingEnvironments, false);

            // Example: production host "North" and training host "Alpha" with the preference off
            // leave only "North"; with it on, the list is "Alpha" then "North", ordered by host
            // name.
            var hosts = (await _targetHostEnvironmentService.GetAllAsync())
                .Where(host => includeTrainingEnvironments || !IsTrainingHost(host))
                .OrderBy(host => host.HostName)
                .ToList();

            foreach (TargetHostEnvironment host in hosts)
            {
                host.HostLogoPath = _targetHostEnvironmentService.GetHostLogoPath(host);

                // One hub request per host, each awaited in turn, so the list appears only after
                // every host has answered.
                var response = await _hubApiService.GetUnreadMessageCount(host.TargetIdentifier);
                if (response != null && response.Success && response.Data != null)
                {
                    host.UnreadMessageCount = response.Data.UnreadMessageCount;
                    // Writing the fresh count back is what a later failed fetch falls back to.
                    await _targetHostEnvironmentService.UpdateUnreadMessageCountAsync(host.TargetIdentifier, host.UnreadMessageCount);
                }
            }

            // A new collection replaces the old one, because the hosts do not notify changes.
            await MainThread.InvokeOnMainThreadAsync(() => { TargetHostEnvironments = new ObservableCollection<TargetHostEnvironment>(hosts); });
            // Counts the filtered list, so a user whose only hosts are training ones sees the
            // empty message while the preference is off.
            ShowNoHostsMessage = !hosts.Any();
        }

        private static bool IsTrainingHost(TargetHostEnvironment host)
        {
            // Only SiteType.Training counts as training; hosts of every other site type are always
            // listed.
            return host.SiteType == SiteType.Training;
        }

        private async Task SelectHost(TargetHostEnvironment host)
        {
            // A null command parameter does nothing.
            if (host == null)
            {
                return;
            }

            // Read by the pages inside the host to show the "Training" banner.
            Application.Current.Properties[AppConstants.ApplicationProperties.SiteTypeTraining] = IsTrainingHost(host);

            await NavigationHelpers.SetCurrentHostAndNavigateToRoomsPage(AppNavigationService, host, _secureStorageService, _flyoutMenuService);
        }

        private void OnRefreshUnreadMessageCount(object sender, UpdateUnreadMessageCountEventArgs e)
        {
            // A null event, or an event without a host, is ignored.
            TargetHostEnvironment updatedHost = e?.TargetHostEnvironment;
            if (updatedHost == null)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Copied to a list only to use FindIndex; the replacement below still goes into
                // the bound collection.
                var hosts = TargetHostEnvironments.ToList();
                int index = hosts.FindIndex(host => host.TargetIdentifier == updatedHost.TargetIdentifier);
                // A host not in the list, such as a training host hidden by the preference, is
                // ignored rather than added.
                if (index < 0)
                {
                    return;
                }

                // The item is replaced rather than changed, so the list redraws its row.
                updatedHost.HostLogoPath = hosts[index].HostLogoPath;
                TargetHostEnvironments[index] = updatedHost;
            });
        }
    }
}
