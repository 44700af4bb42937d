/*
 * Builds the licenses page from its compiled XAML, then sets its binding context to a view model
 * fetched from the service resolver.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class LicensesPage : BasePage
    {
        public LicensesPage()
        {
            InitializeComponent();

            BindingContext = Services.GetService.Resolve<ViewModels.LicensesPageViewModel>();
        }
    }
}
