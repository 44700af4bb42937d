using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.ViewModels;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectHostPage : BasePage
    {
        private readonly ILogger _logger;

        public SelectHostPage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// The pick is cleared at once, so the same host can be picked again after coming back;
        /// the cleared selection fires this again with nothing selected, which is ignored.
        /// </summary>
        private void HostList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (HostList.SelectedItem is TargetHostEnvironment host)
            {
                HostList.SelectedItem = null;
                BindingContext.Resolve<SelectHostPageViewModel>(_logger).SelectHostCommand.Execute(host);
            }
        }
    }
}
