/*
 * Shows a popup whose content fades in after opening and dims while closing; its button dismisses
 * the popup stack.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoAccessPage : PopupPage
    {
        public NoAccessPage()
        {
            InitializeComponent();
        }
        

        /// <summary>
        /// Runs once the popup's opening animation ends, raising content opacity to 1 over 250 ms.
        /// </summary>
        protected override Task OnAppearingAnimationEndAsync()
        {
            return this.Content.FadeTo(1, 250);
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return this.Content.FadeTo(0.5, 250);
        }

        /// <summary>
        /// Pops every open popup, not only this one.
        /// </summary>
        private async void Button_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
