/*
 * Common base for view models. It holds bindable busy, error, error-message and title state, a
 * helper that copies a hub response's outcome into that state, and a subscription to the
 * auto-logout message that lasts from navigating to a page until navigating away or being
 * destroyed.
 */
using System.Linq;
using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Response;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Services;
using brataVik.Services.Interfaces;
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels
{
    public abstract class BaseViewModel : BindableBase, IInitialize, INavigationAware, IPageLifecycleAware, IDestructible
    {
        private bool _isBusy;
        private bool _isError;
        private string _title;
        private string[] _errorMessages;

        protected IAppNavigationService AppNavigationService { get; }

        protected BaseViewModel(IAppNavigationService appNavigationService)
        {
            AppNavigationService = EnsureArg.IsNotNull(appNavigationService, nameof(appNavigationService));
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsError
        {
            get => _isError;
            set => SetProperty(ref _isError, value);
        }

        public string[] ErrorMessages
        {
            get => _errorMessages;
            set => SetProperty(ref _errorMessages, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// A null response leaves IsError and ErrorMessages unchanged and returns null. Otherwise
        /// IsError becomes the inverse of Success, and ErrorMessages becomes an array of the
        /// errors, or null if Errors is null. The response is returned as given so calls can be
        /// wrapped inline.
        /// </summary>
        public T HandleResponse<T>(T response) where T : IErrorResponse
        {
            if (response != null)
            {
                IsError = !response.Success;
                ErrorMessages = response.Errors?.ToArray();
            }

            return response;
        }

        public virtual void Initialize(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Unsubscribing when leaving a page means only the page currently navigated to reacts
            // to an auto-logout; overrides must call base to keep this.
            MessagingCenter.Unsubscribe<object, string>(this, AppConstants.MessagingCenter.AutoLogoutMessage);
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // The message carries an error string, which is passed to ExecuteLogout along with
            // false. The data deleter and notification service are resolved when the message
            // arrives, and the logout runs on the main thread because it navigates.
            MessagingCenter.Subscribe<object, string>(this, AppConstants.MessagingCenter.AutoLogoutMessage, (sender, error) =>
            {
                DeviceHelper.InvokeAsyncOnMainThread(async () =>
                {
                    await this.ExecuteLogout(AppNavigationService, GetService.Resolve<IDataDeleter>(), GetService.Resolve<INotificationRegistrationService>(), false, error);
                });
            });
        }

        public virtual void Destroy()
        {
            MessagingCenter.Unsubscribe<object, string>(this, AppConstants.MessagingCenter.AutoLogoutMessage);
        }

        public virtual void OnAppearing()
        {

        }

        public virtual void OnDisappearing()
        {

        }
    }
}
