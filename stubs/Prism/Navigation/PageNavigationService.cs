// Stands in for Prism.Navigation.PageNavigationService (Prism.Forms): the navigation engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// One service for the whole application; relative navigation and GoBack start from the page
    /// the user sees. Pages are created through the container, their view models wired by name,
    /// and the lifecycle calls made in Prism's order: Initialize, the move, OnNavigatedFrom on the
    /// page left, OnNavigatedTo on the page reached, Destroy on pages removed.
    /// </summary>
    internal class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _container;
        private readonly Application _application;
        private readonly Dictionary<Page, List<Page>> _pendingPushes = new Dictionary<Page, List<Page>>();

        public PageNavigationService(IContainerProvider container, Application application)
        {
            _container = container;
            _application = application;
        }

        internal static PageNavigationSource NavigationSource { get; private set; } = PageNavigationSource.Device;

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            NavigateAsync(name, parameters, null, true);

        public Task<INavigationResult> GoBackAsync() =>
            GoBackAsync(null);

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                NavigationSource = PageNavigationSource.NavigationService;

                var page = PageUtilities.GetCurrentPage(_application.MainPage);
                if (page == null)
                {
                    throw new InvalidOperationException("There is no page to go back from.");
                }

                // Unlike Prism, going back here asks no IConfirmNavigation or
                // IConfirmNavigationAsync page whether it may leave, and adds no NavigationMode
                // entry to the parameters, which Prism sets to Back.
                var segmentParameters = GetSegmentParameters(null, parameters);
                var useModal = UseModalGoBack(page);
                var previousPage = PageUtilities.GetOnNavigatedToTarget(page, _application.MainPage, useModal);

                Page poppedPage = null;
                if (useModal)
                {
                    if (_application.NavigationProxy.ModalStack.Count > 0)
                    {
                        poppedPage = await _application.NavigationProxy.PopModalAsync(true);
                    }
                }
                else if (PageUtilities.HasNavigationPageParent(page, out var navigationPage))
                {
                    poppedPage = await navigationPage.PopAsync(true);
                }

                if (poppedPage == null)
                {
                    throw new InvalidOperationException("The main page cannot be popped.");
                }

                PageUtilities.OnNavigatedFrom(page, segmentParameters);
                PageUtilities.OnNavigatedTo(previousPage, segmentParameters);
                PageUtilities.DestroyPage(poppedPage);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
            finally
            {
                NavigationSource = PageNavigationSource.Device;
            }
        }

        internal async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                NavigationSource = PageNavigationSource.NavigationService;

                var segments = new Queue<string>(name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                if (segments.Count == 0)
                {
                    throw new ArgumentException($"\"{name}\" names no page.", nameof(name));
                }

                var currentPage = PageUtilities.GetCurrentPage(_application.MainPage);
                if (name.StartsWith("/") || currentPage == null)
                {
                    await ProcessNavigationForRootPage(segments.Dequeue(), segments, parameters, useModalNavigation, animated);
                }
                else
                {
                    await ProcessNavigation(currentPage, segments, parameters, useModalNavigation, animated);
                }

                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
            finally
            {
                _pendingPushes.Clear();
                NavigationSource = PageNavigationSource.Device;
            }
        }

        /// <summary>
        /// The names from the main page to the page shown, modal pages marked as Prism marks them.
        /// </summary>
        internal string GetNavigationUriPath()
        {
            var path = new StringBuilder();
            var mainPage = _application.MainPage;
            if (mainPage != null)
            {
                AppendPath(path, mainPage, false);
                foreach (var modalPage in mainPage.Navigation.ModalStack)
                {
                    AppendPath(path, modalPage, true);
                }
            }

            return path.ToString();
        }

        private static void AppendPath(StringBuilder path, Page page, bool modal)
        {
            path.Append('/').Append(PageNavigationRegistry.GetPageName(page.GetType()));
            if (modal)
            {
                path.Append("?useModalNavigation=true");
            }

            if (page is FlyoutPage flyoutPage && flyoutPage.Detail != null)
            {
                AppendPath(path, flyoutPage.Detail, false);
            }
            else if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                {
                    AppendPath(path, child, false);
                }
            }
        }

        private async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0)
            {
                return;
            }

            var nextSegment = segments.Dequeue();
            switch (currentPage)
            {
                case NavigationPage navigationPage:
                    await ProcessNavigationForNavigationPage(navigationPage, nextSegment, segments, parameters, animated);
                    break;
                case FlyoutPage flyoutPage:
                    await ProcessNavigationForFlyoutPage(flyoutPage, nextSegment, segments, parameters, animated);
                    break;
                default:
                    await ProcessNavigationForContentPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
            }
        }

        /// <summary>
        /// Absolute navigation: the new page (built with everything below it) replaces the main
        /// page; the old main page and the modal pages over it are removed and destroyed.
        /// </summary>
        private async Task ProcessNavigationForRootPage(string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);

            var oldMainPage = _application.MainPage;
            var oldModalStack = _application.NavigationProxy.ModalStack.ToList();
            var fromPage = PageUtilities.GetCurrentPage(oldMainPage);

            await DoNavigateAction(fromPage, nextSegment, nextPage, parameters, () =>
            {
                _application.MainPage = nextPage;
                return Task.CompletedTask;
            });

            while (_application.NavigationProxy.ModalStack.Count > 0)
            {
                await _application.NavigationProxy.PopModalAsync(false);
            }

            if (oldMainPage != null)
            {
                foreach (var modalPage in Enumerable.Reverse(oldModalStack))
                {
                    PageUtilities.DestroyPage(modalPage);
                }

                PageUtilities.DestroyPage(oldMainPage);
            }
        }

        /// <summary>
        /// Only a NavigationPage created by this navigation gets segments: the next one becomes its
        /// root, the ones after are stacked on it.
        /// </summary>
        private async Task ProcessNavigationForNavigationPage(NavigationPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool animated)
        {
            if (currentPage.Navigation.NavigationStack.Count > 0)
            {
                // Prism can navigate into a NavigationPage that already holds pages, pushing onto
                // or clearing its stack; this stub refuses instead, and the navigation result
                // carries this exception.
                throw new NotSupportedException("Navigation into an existing NavigationPage is not supported.");
            }

            var newRoot = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(newRoot, segments, parameters, false, animated);
            await DoNavigateAction(currentPage, nextSegment, newRoot, parameters, () => PushOnNavigationPage(currentPage, newRoot, animated));
        }

        /// <summary>
        /// The next segment becomes the detail; the old detail, if any, is destroyed.
        /// </summary>
        private async Task ProcessNavigationForFlyoutPage(FlyoutPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool animated)
        {
            var oldDetail = currentPage.Detail;
            // Prism keeps the current detail and navigates inside it when it is already of the
            // segment's page type; this stub always builds and sets a new detail and destroys the
            // old one.
            var newDetail = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(newDetail, segments, parameters, newDetail is NavigationPage ? false : true, animated);
            await DoNavigateAction(null, nextSegment, newDetail, parameters, null, () =>
            {
                if (oldDetail != null)
                {
                    PageUtilities.OnNavigatedFrom(PageUtilities.GetOnNavigatedToTargetFromChild(oldDetail), parameters);
                }

                currentPage.Detail = newDetail;
                currentPage.IsPresented = false;
            });

            PageUtilities.DestroyPage(oldDetail);
        }

        /// <summary>
        /// Pushes the next page on the page's NavigationPage; modally when asked, or when the page
        /// has none. A page not yet in its NavigationPage keeps the push until it is.
        /// </summary>
        private async Task ProcessNavigationForContentPage(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, async () =>
            {
                if (PageUtilities.HasNavigationPageParent(currentPage, out var navigationPage) && useModalNavigation != true)
                {
                    await PushOnNavigationPage(navigationPage, nextPage, animated);
                }
                else if (useModalNavigation == false)
                {
                    if (!_pendingPushes.TryGetValue(currentPage, out var pending))
                    {
                        _pendingPushes[currentPage] = pending = new List<Page>();
                    }

                    pending.Add(nextPage);
                }
                else
                {
                    await _application.NavigationProxy.PushModalAsync(nextPage, animated);
                }
            });
        }

        private async Task PushOnNavigationPage(NavigationPage navigationPage, Page page, bool animated)
        {
            await navigationPage.PushAsync(page, animated);
            if (_pendingPushes.TryGetValue(page, out var pending))
            {
                _pendingPushes.Remove(page);
                foreach (var pendingPage in pending)
                {
                    await PushOnNavigationPage(navigationPage, pendingPage, animated);
                }
            }
        }

        private static async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction, Action onNavigationActionCompleted = null)
        {
            // Prism also adds a NavigationMode of New to these parameters and asks the page being
            // left to confirm through IConfirmNavigation before anything moves; this stub does
            // neither.
            var segmentParameters = GetSegmentParameters(toSegment, parameters);
            PageUtilities.OnInitialized(toPage, segmentParameters);
            if (navigationAction != null)
            {
                await navigationAction();
            }

            PageUtilities.OnNavigatedFrom(fromPage, segmentParameters);
            onNavigationActionCompleted?.Invoke();
            PageUtilities.OnNavigatedTo(toPage, segmentParameters);
        }

        /// <summary>
        /// The segment's query values, then the caller's parameters, in a new instance that every
        /// call of this step shares.
        /// </summary>
        private static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var queryStart = segment?.IndexOf('?') ?? -1;
            var segmentParameters = new NavigationParameters(queryStart >= 0 ? segment.Substring(queryStart + 1) : null);
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    segmentParameters.Add(parameter.Key, parameter.Value);
                }
            }

            return segmentParameters;
        }

        private Page CreatePageFromSegment(string segment)
        {
            var queryStart = segment.IndexOf('?');
            var name = queryStart >= 0 ? segment.Substring(0, queryStart) : segment;
            var pageType = PageNavigationRegistry.GetPageType(name)
                ?? throw new KeyNotFoundException($"No page is registered for navigation under the name \"{name}\".");

            var page = (Page)_container.Resolve(pageType);
            if (page.BindingContext == null)
            {
                var viewModelType = PageNavigationRegistry.GetViewModelType(pageType);
                if (viewModelType != null)
                {
                    page.BindingContext = _container.Resolve(viewModelType);
                }
            }

            PageUtilities.ApplyPageBehaviors(page);
            return page;
        }

        /// <summary>
        /// Back from a page in a NavigationPage pops that stack unless the page is its root in a
        /// modal NavigationPage; any other page is modal.
        /// </summary>
        private bool UseModalGoBack(Page page)
        {
            if (!PageUtilities.HasNavigationPageParent(page, out var navigationPage))
            {
                return true;
            }

            if (navigationPage.CurrentPage != navigationPage.RootPage)
            {
                return false;
            }

            return navigationPage.Parent is Application && _application.MainPage != navigationPage;
        }
    }
}
