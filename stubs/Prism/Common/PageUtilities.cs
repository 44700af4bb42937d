// Stands in for Prism.Common.PageUtilities (Prism.Forms).
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>
        /// The page the user sees: the top modal page, else the main page, unwrapped through
        /// FlyoutPage.Detail and the top of NavigationPage stacks.
        /// </summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            if (mainPage == null)
            {
                return null;
            }

            var page = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            return GetOnNavigatedToTargetFromChild(page);
        }

        /// <summary>
        /// The page that going back from <paramref name="page"/> would show: the one below it in
        /// the modal stack (or the main page) when modal, else the one below it in its navigation
        /// stack.
        /// </summary>
        public static Page GetOnNavigatedToTarget(Page page, Page mainPage, bool useModalNavigation)
        {
            if (useModalNavigation)
            {
                var previousPage = GetPreviousPage(page, page.Navigation.ModalStack);
                return GetOnNavigatedToTargetFromChild(previousPage ?? mainPage);
            }

            var target = GetPreviousPage(page, page.Navigation.NavigationStack);
            return target != null
                ? GetOnNavigatedToTargetFromChild(target)
                : GetOnNavigatedToTarget(page, mainPage, true);
        }

        internal static Page GetOnNavigatedToTargetFromChild(Page target)
        {
            Page child = null;
            if (target is FlyoutPage flyoutPage)
            {
                child = flyoutPage.Detail;
            }
            else if (target is TabbedPage tabbedPage)
            {
                child = tabbedPage.CurrentPage;
            }
            else if (target is CarouselPage carouselPage)
            {
                child = carouselPage.CurrentPage;
            }
            else if (target is NavigationPage navigationPage)
            {
                child = navigationPage.Navigation.NavigationStack.LastOrDefault();
            }

            return child != null ? GetOnNavigatedToTargetFromChild(child) : target;
        }

        internal static bool HasNavigationPageParent(Page page, out NavigationPage navigationPage)
        {
            navigationPage = page?.Parent as NavigationPage;
            return navigationPage != null;
        }

        internal static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }

            if (view is BindableObject element && element.BindingContext is T viewModelAsT)
            {
                action(viewModelAsT);
            }
        }

        internal static void OnInitialized(Page page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<IInitialize>(page, v => v.Initialize(parameters));

        internal static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            if (page != null)
            {
                InvokeViewAndViewModelAction<INavigationAware>(page, v => v.OnNavigatedFrom(parameters));
            }
        }

        internal static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            if (page != null)
            {
                InvokeViewAndViewModelAction<INavigationAware>(page, v => v.OnNavigatedTo(parameters));
            }
        }

        /// <summary>
        /// Destroys the page's children first (flyout and detail, navigation stack from the top),
        /// then the page, and cuts it from its view model.
        /// </summary>
        internal static void DestroyPage(Page page)
        {
            if (page == null)
            {
                return;
            }

            if (page is FlyoutPage flyoutPage)
            {
                DestroyPage(flyoutPage.Flyout);
                DestroyPage(flyoutPage.Detail);
            }
            else if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                {
                    DestroyPage(child);
                }
            }

            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            page.BindingContext = null;
        }

        /// <summary>
        /// A page the device closed (back button) gets OnNavigatedFrom, the page shown again
        /// OnNavigatedTo with the same parameters, then the closed page is destroyed.
        /// </summary>
        internal static void HandleSystemGoBack(Page previousPage, Page currentPage)
        {
            var parameters = new NavigationParameters();
            OnNavigatedFrom(previousPage, parameters);
            OnNavigatedTo(GetOnNavigatedToTargetFromChild(currentPage), parameters);
            DestroyPage(previousPage);
        }

        /// <summary>
        /// Mirrors the page's Appearing and Disappearing on IPageLifecycleAware (page and view model).
        /// </summary>
        internal static void ApplyPageBehaviors(Page page)
        {
            page.Appearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, a => a.OnDisappearing());

            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += (s, e) =>
                {
                    if (PageNavigationService.NavigationSource == PageNavigationSource.Device)
                    {
                        HandleSystemGoBack(e.Page, navigationPage.CurrentPage);
                    }
                };
            }
        }

        private static Page GetPreviousPage(Page currentPage, IReadOnlyList<Page> stack)
        {
            var index = stack.Count - 1;
            for (var i = 0; i < stack.Count; i++)
            {
                if (stack[i] == currentPage)
                {
                    index = i;
                    break;
                }
            }

            return index - 1 >= 0 ? stack[index - 1] : null;
        }
    }
}
