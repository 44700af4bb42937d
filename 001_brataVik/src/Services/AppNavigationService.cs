/*
 * Wraps Prism's navigation service so callers navigate by page type instead of by route string. A
 * page's class name becomes its route. A reset makes the route absolute under a NavigationPage,
 * and root pages are placed under the flyout menu page. Typed parameter objects are packed into
 * NavigationParameters under a key chosen by the target page type. Forward navigation goes through
 * PerformNavigation, which logs any exception as critical and shows an error dialog on failure.
 * Back navigation and modal pushes call Prism directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.DTO.Navigation;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using brataVik.Views;
using brataVik.Views.CreateChat;
using brataVik.Views.EditChat;
using brataVik.Views.Messages;
using brataVik.Views.RegistrationLogin;
using Microsoft.Extensions.Logging;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class AppNavigationService : IAppNavigationService
    {
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// The logger is fetched from LoggingHelper on each access and is not stored.
        /// </summary>
        private ILogger Logger => LoggingHelper.Log();

        public AppNavigationService(INavigationService navigationService, IDialogService dialogService)
        {
            _navigationService = EnsureArg.IsNotNull(navigationService, nameof(navigationService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
        }

        /// <summary>
        /// For example, RoomsPage is a root page and gives "/FlyoutMenuPage/RoomsPage", while a
        /// page outside RootPages gives just its class name, which Prism navigates to relative to
        /// the current page.
        /// </summary>
        public async Task NavigateToAsync<TPageType>() where TPageType : BasePage
        {
            var pageType = typeof(TPageType);

            var pageName = pageType.Name;

            await PerformNavigation(pageName, false, RootPages.Contains(pageType));
        }

        public async Task NavigateToAsync<TPageType, TParameter>(TParameter parameter)
            where TPageType : BasePage where TParameter : class, IAppNavigationData
        {
            var pageType = typeof(TPageType);

            var route = pageType.Name;

            // If the parameter's type is not the one mapped for TPageType, the collection is empty
            // and navigation goes ahead without data.
            var navigationParameters = MapNavigationParameters<TPageType, TParameter>(parameter);
            await PerformNavigation(
                route,
                isAbsoluteNavigation: false,
                prependLeftNavigation: RootPages.Contains(pageType),
                navigationParameters: navigationParameters);
        }
      
        /// <summary>
        /// Unlike the other generic overloads, this one has no BasePage constraint, so any type's
        /// name is used as the route.
        /// </summary>
        public async Task ResetStackAndNavigateToAsync<TPageType>()
        {
            var pageType = typeof(TPageType);

            var pageName = pageType.Name;

            await PerformNavigation(pageName, true, RootPages.Contains(pageType));
        }
        
        public async Task ResetStackAndNavigateToAsync(string pageName)
        {
            EnsureArg.IsNotNullOrEmpty(pageName, nameof(pageName));

            // Looks the type up only in the brataVik.Views namespace, so pages in sub-namespaces
            // such as Messages or CreateChat are not found and the call silently does nothing.
            Type pageType = Type.GetType($"brataVik.Views.{pageName}");
            // IsSubclassOf is false for BasePage itself, so only derived page types get through.
            if (pageType != null && pageType.IsSubclassOf(typeof(BasePage)))
            {
                await PerformNavigation(pageType.Name, true, RootPages.Contains(pageType));
            }
        }

        /// <summary>
        /// The flyout prefix is always added, whatever TPageType is. For example, routePrefix
        /// "RoomsPage" with MessagesPage gives
        /// "/FlyoutMenuPage/NavigationPage/RoomsPage/MessagesPage", which builds a stack with the
        /// prefix page beneath the target.
        /// </summary>
        public async Task ResetStackAndNavigateToAsync<TPageType, TParameter>(string routePrefix, TParameter parameter) 
            where TPageType : BasePage where TParameter : class, IAppNavigationData
        {
            var pageType = typeof(TPageType);

            var route = $"{routePrefix}/{pageType.Name}";
            
            var navigationParameters = MapNavigationParameters<TPageType, TParameter>(parameter);
            await PerformNavigation(route, true, true, navigationParameters);
        }
        
        /// <summary>
        /// The parameters go to the page being returned to, so TPageType should name that page. For
        /// example, MessagesPage puts the data under "roomdata".
        /// </summary>
        public async Task GoBackAsync<TPageType, TParameter>(TParameter parameter)
            where TPageType : BasePage where TParameter : class, IAppNavigationData
        {
            var navigationParameters = MapNavigationParameters<TPageType, TParameter>(parameter);
            await _navigationService.GoBackAsync(navigationParameters);
        }

        public async Task GoBackAsync()
        {
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Each group of page types accepts one parameter type and stores it under a fixed
        /// lowercase key. A mismatched parameter type, or a page not listed here, yields an empty
        /// collection instead of an error.
        /// </summary>
        private NavigationParameters MapNavigationParameters<TPageType, TParameter>(TParameter parameter) 
            where TPageType : BasePage where TParameter : class, IAppNavigationData
        {
            var pageType = typeof(TPageType);
            var navigationParameters = new NavigationParameters();

            if (pageType != null)
            {
                // The messages page and the room detail, title edit, contacts and command pages
                // all share the "roomdata" key, which holds ChatRoomNavigationData.
                if (pageType == typeof(MessagesPage)
                    || pageType == typeof(RoomDetailPage)
                    || pageType == typeof(ChatRoomTitleEditPage)
                    || pageType == typeof(RoomDetailContactsPage)
                    || pageType == typeof(ChatCommandPage))
                {
                    if (parameter is ChatRoomNavigationData data)
                    {
                        navigationParameters.Add("roomdata", data);
                    }
                }
                else if (pageType == typeof(CreateChatPage) 
                         || pageType == typeof(AssociateCasePage)
                         || pageType == typeof(CreateChatContactsPage))
                {
                    if (parameter is ChatRoomCreateNavigationData data)
                    {
                        navigationParameters.Add("createchatdata", data);
                    }
                }
                else if (pageType == typeof(VerificationCodePage))
                {
                    if (parameter is VerificationPageNavigationData data)
                    {
                        navigationParameters.Add("verificationcodedata", data);
                    }
                }
                else if (pageType == typeof(ConfirmationPage))
                {
                    if (parameter is ConfirmationPageNavigationData data)
                    {
                        navigationParameters.Add("confirmationdata", data);
                    }
                }
                else if (pageType == typeof(ResetPasswordPage))
                {
                    if (parameter is ResetPasswordPageNavigationData data)
                    {
                        navigationParameters.Add("resetpassworddata", data);
                    }
                }
                else if (pageType == typeof(RegistrationPage))
                {
                    if (parameter is RegistrationPageNavigationData data)
                    {
                        navigationParameters.Add("registrationdata", data);
                    }
                }
            }

            return navigationParameters;
        }

        private async Task PerformNavigation(
            string route, 
            bool isAbsoluteNavigation, 
            bool prependLeftNavigation, 
            INavigationParameters navigationParameters = null)
        {
            // A null or empty route throws here, before any prefix is added.
            EnsureArg.IsNotNullOrEmpty(route, nameof(route));
            
            if (isAbsoluteNavigation)
            {
                route = "/" + nameof(NavigationPage) + "/" + route;
            }

            // Applied after the absolute prefix, giving
            // "/FlyoutMenuPage/NavigationPage/RoomsPage"; a relative root page gives
            // "/FlyoutMenuPage/RoomsPage".
            if (prependLeftNavigation)
            {
                route = "/" + nameof(FlyoutMenuPage) + (isAbsoluteNavigation ? string.Empty : "/") + route;
            }

            var navigationResult = await _navigationService.NavigateAsync(route, navigationParameters);

            // Logging and the dialog are independent. A result that failed with no exception only
            // shows the dialog, and one that carries an exception but reports success is only
            // logged.
            if (navigationResult.Exception != null)
            {
                ErrorManagementService.LogException(Logger, navigationResult.Exception, LogLevel.Critical);
            }

            if (!navigationResult.Success)
            {
                await _dialogService.ShowErrorAsync("Error", "Navigation error occurred.", "OK");
            }
        }

        public string GetNavigationUriPath()
        {
            // This is called in static form and returns Prism's current navigation path.
            return INavigationServiceExtensions.GetNavigationUriPath(_navigationService);
        }

        public async Task PushModalAsync<TPageType>() where TPageType : BasePage
        {
            var pageType = typeof(TPageType);

            // The class name is used as a relative modal route, with no root-page prefix, no
            // parameters and no check of the result.
            await INavigationServiceExtensions.NavigateAsync(_navigationService, pageType.Name, useModalNavigation: true, animated: true);
        }

        /// <summary>
        /// PerformNavigation places pages in this list directly under FlyoutMenuPage. Membership is
        /// by exact Type, so subclasses of these pages do not count.
        /// </summary>
        private static readonly List<Type> RootPages = new List<Type>
        {
            typeof(AboutPage),
            typeof(ProfilePage),
            typeof(SelectHostPage),
            typeof(RoomsPage)
        };
    }
}
