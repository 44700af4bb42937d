/*
 * Stops and restarts page refresh when the app moves to the background or foreground. Both
 * handlers find the page on screen from the application's main page. When a PIN entry page is on
 * top, they act on the page beneath it instead. For rooms and messages pages, they resolve the
 * view model from the page's binding context and stop or start its refresh. Returning to the
 * foreground also updates the host selection page's environment display, and any other page is
 * left alone.
 */
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using brataVik.ViewModels;
using brataVik.ViewModels.Messages;
using brataVik.Views;
using brataVik.Views.Messages;
using brataVik.Views.RegistrationLogin;
using Prism.Common;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class AppLifecycleService : IAppLifecycleService
    {
        public void OnEnterBackground()
        {
            var currentPage = GetCurrentPage();
            var previousPage = GetPreviousPage(currentPage);

            if (currentPage != null)
            {
                // A PIN entry page covers the page whose refresh matters, so the page beneath it
                // is used. If there is no page beneath it, the PIN page itself is used, and it
                // matches no case.
                var page = currentPage is PinEntryPage && previousPage != null ? previousPage : currentPage;
                switch (page)
                {
                    case RoomsPage p:
                        p.BindingContext
                         .Resolve<RoomsPageViewModel>(LoggingHelper.Log())
                         .StopPageRefresh();
                        break;
                    case MessagesPage p:
                        p.BindingContext
                            .Resolve<MessagesPageViewModel>(LoggingHelper.Log())
                            .StopPageRefresh();
                        break;
                }
            }
        }

        /// <summary>
        /// Because this is async void, it returns to the caller at the first await, and the caller
        /// cannot wait for it to finish.
        /// </summary>
        public async void OnEnterForeground()
        {
            var currentPage = GetCurrentPage();
            var previousPage = GetPreviousPage(currentPage);

            if (currentPage != null)
            {
                // This uses the same PIN page substitution as OnEnterBackground, so the page whose
                // refresh was stopped is the one restarted.
                var page = currentPage is PinEntryPage && previousPage != null ? previousPage : currentPage;
                switch (page)
                {
                    case RoomsPage p:
                        var vm = p.BindingContext.Resolve<RoomsPageViewModel>(LoggingHelper.Log());
                        vm.StartPageRefresh();
                        break;
                    case MessagesPage p:
                        p.BindingContext
                            .Resolve<MessagesPageViewModel>(LoggingHelper.Log())
                            .StartPageRefresh();
                        break;
                    // This case is handled only on entering the foreground; OnEnterBackground has
                    // no case for this page.
                    case SelectHostPage p:
                        await p.BindingContext
                            .Resolve<SelectHostPageViewModel>(LoggingHelper.Log())
                            .SetTargetHostEnvironmentsDisplay();
                        break;
                }
            }
        }

        private static Page GetCurrentPage() => PageUtilities.GetCurrentPage(Application.Current.MainPage);
        /// <summary>
        /// This asks Prism for the page that going back from currentPage would land on, which is
        /// the page beneath it.
        /// </summary>
        private static Page GetPreviousPage(Page currentPage) => PageUtilities.GetOnNavigatedToTarget(currentPage, Application.Current.MainPage, true);
    }
}
