using Microsoft.Extensions.Logging;
using System;
using Xamarin.Forms;
using brataVik.Helpers;
using brataVik.ViewModels;
using brataVik.Extensions;

namespace brataVik.Views
{
	public partial class AboutPage : BasePage
    {
        readonly ILogger _logger;

		public AboutPage()
        {
			InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Statistics are refreshed before the sections are pruned, so the view model is read
            // only after UpdateStatistics completes.
            var vm = BindingContext.Resolve<AboutPageViewModel>(_logger);
            await vm.UpdateStatistics();

            // Table sections are changed on the main thread because the code after the await may
            // resume off it.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!vm.ShowDiagnosticInfo)
                {
                    // The build row is removed only when both the Build section and LastBuildOn
                    // exist.
                    if (Build != null && LastBuildOn != null)
                    {
                        AboutTable.Root[0].Remove(LastBuildOn);
                    }

                    if (UsageMetrics != null)
                    {
                        AboutTable.Root.Remove(UsageMetrics);
                    }

                    if (Debug != null)
                    {
                        AboutTable.Root.Remove(Debug);
                    }
                }
            });
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button never leaves
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
