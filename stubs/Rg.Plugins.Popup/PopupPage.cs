// Stands in for Rg.Plugins.Popup.Pages.PopupPage (Rg.Plugins.Popup): a page shown over the current screen, with the
// animation hooks PopupNavigation runs around showing and hiding it.
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// Whether a tap on the dimmed background around the popup closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public event EventHandler BackgroundClicked;

        /// <summary>
        /// The platform reports a tap on the background; the popup closes when <see cref="OnBackgroundClicked"/> says so.
        /// </summary>
        public bool SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);

            var close = OnBackgroundClicked();
            if (close)
                PopupNavigation.Instance.RemovePageAsync(this);

            return close;
        }

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;

        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;

        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;

        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        internal async Task AppearingAnimation()
        {
            await OnAppearingAnimationBeginAsync();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task DisappearingAnimation()
        {
            await OnDisappearingAnimationBeginAsync();
            await OnDisappearingAnimationEndAsync();
        }
    }
}
