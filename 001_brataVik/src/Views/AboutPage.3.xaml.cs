#nullable enable
namespace brataVik.Views
{
    using brataVik.ViewModels;
    using Xamarin.Forms.Xaml;

    /// <summary>
    ///     About Page class.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BasePage
    {
        /// <summary>
        /// Code-behind holds no logic; the commands and values shown come from AboutPageViewModel
        /// bindings.
        /// </summary>
        public AboutPage()
        {
            // Must run first: it builds the XAML tree that the named cells and bindings refer to.
            InitializeComponent();
        }
    }
}
