using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace brataVik.Views
{
    /// <summary>
    /// Busy popup shown while a login or a notification loads data; whoever pushes it pops it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage : PopupPage
    {
        public LoadingIndicatorPage()
        {
            InitializeComponent();
        }
    }
}
