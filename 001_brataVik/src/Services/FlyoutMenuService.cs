/*
 * Holds the flyout menu's state in one lazily created FlyoutMenuData: which pages are visible, and
 * which host name and logo to show. Get and SetHost build it on first use from the target host
 * service and secure storage. The public Initialize overload instead replaces it outright from a
 * supplied host list. SetHost and UnsetHost then switch the room page and host details on that
 * shared instance.
 */
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Navigation;
using brataVik.Models;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    public class FlyoutMenuService : IFlyoutMenuService
    {
        private readonly ISecureStorageService _secureStorageService;
        private readonly ITargetHostEnvironmentService _targetHostEnvironmentService;

        /// <summary>
        /// Null until first built. Get hands out this same object, so later changes made by SetHost
        /// or UnsetHost are visible to anyone holding it, unless the public Initialize replaces it.
        /// </summary>
        private FlyoutMenuData _menuData;

        public FlyoutMenuService(
            ITargetHostEnvironmentService targetHostEnvironmentService,
            ISecureStorageService secureStorageService)
        {
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _targetHostEnvironmentService = EnsureArg.IsNotNull(targetHostEnvironmentService, nameof(targetHostEnvironmentService));
        }

        public async Task<FlyoutMenuData> Get()
        {
            if (_menuData == null)
            {
                await Initialize();
            }

            return _menuData;
        }

        public void Initialize(System.Collections.Generic.IList<TargetHostEnvironment> targetHostEnvironments)
        {
            // The host selection page is shown only when there is more than one environment. Other
            // fields keep their defaults, and any existing menu data is discarded.
            _menuData = new FlyoutMenuData
            {
                IsSelectHostPageVisible = targetHostEnvironments.Count > 1
            };
        }
        
        public async Task SetHost(TargetHostEnvironment targetHost)
        {
            EnsureArg.IsNotNull(targetHost, nameof(targetHost));

            if (_menuData == null)
            {
                await Initialize();
            }

            _menuData.IsRoomPageVisible = true;
            _menuData.HostNameType = targetHost.HostNameType;
            _menuData.HostLogoPath = _targetHostEnvironmentService.GetHostLogoPath(targetHost);
        }

        public void UnsetHost()
        {
            // Expects the menu data to exist already; unlike SetHost, this method does not build
            // it first.
            _menuData.IsRoomPageVisible = false;
            _menuData.HostNameType = null;
            _menuData.HostLogoPath = null;
        }

        private async Task Initialize()
        {
            var currentTargetIdentifier = await _targetHostEnvironmentService.GetCurrentTargetHostIdentifierAsync();

            // When data already exists, only the host name and logo below are refreshed.
            if (_menuData == null)
            {
                // The room page counts as visible when a target host is saved in secure storage.
                _menuData = new FlyoutMenuData
                {
                    IsSelectHostPageVisible = await _targetHostEnvironmentService.GetCount() > 1,
                    IsRoomPageVisible = !string.IsNullOrEmpty(await _secureStorageService.Get(AppConstants.SecureStorage.TargetHost))
                };
            }

            // With no current host identifier, the name and logo stay as they were.
            if (!string.IsNullOrEmpty(currentTargetIdentifier))
            {
                var targetHostEnvironment = await _targetHostEnvironmentService.GetTargetHostEnvironmentByIdentifierAsync(currentTargetIdentifier);
                _menuData.HostNameType = targetHostEnvironment.HostNameType;
                _menuData.HostLogoPath = _targetHostEnvironmentService.GetHostLogoPath(targetHostEnvironment);
            }
        }
    }
}
