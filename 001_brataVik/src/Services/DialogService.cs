/*
 * Shows modal alerts on the current main page: an error with a single button, a log-out
 * confirmation, and an update prompt. When the update prompt is accepted, it opens the platform's
 * store listing in an external browser. Error dialogs reject null or empty texts before showing
 * anything.
 */
using System;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class DialogService : IDialogService
    {
        public async Task ShowErrorAsync(string title, string message, string buttonText)
        {
            EnsureArg.IsNotNullOrEmpty(title, nameof(title));
            EnsureArg.IsNotNullOrEmpty(message, nameof(message));
            EnsureArg.IsNotNullOrEmpty(buttonText, nameof(buttonText));

            await Application.Current.MainPage.DisplayAlert(title, message, buttonText);
        }

        public async Task ShowAppUpdateAsync()
        {
            // The store named in the message follows the running platform, matching the link
            // chosen below.
            var message = $"You have been logged out because your iTransplant App version needs to be updated. Please navigate to the {(Device.RuntimePlatform == Device.iOS ? "App Store" : "Play Store")} and update it to the latest version.";
            var result = await Application.Current.MainPage.DisplayAlert("New Version is Available", message, "Update",
                "Cancel");
            
            // DisplayAlert returns false for Cancel, so declining leaves without opening a
            // browser.
            if (!result)
                return;
            
            var androidUrl = "https://play.google.com/store/apps/details?id=com.example.app";
            var iosUrl = "https://apps.apple.com/app/id0000000000";

            // Any platform other than Android or iOS falls back to the Android link.
            var downloadUrl = Device.RuntimePlatform switch
            {
                Device.Android => androidUrl,
                Device.iOS => iosUrl,
                _ => androidUrl
            };

            await Browser.OpenAsync(downloadUrl, BrowserLaunchMode.External);
        }

        public async Task<bool> ShowLogOutPromptAsync()
        {
            // Returns true only when the user taps OK.
            return await Application.Current.MainPage.DisplayAlert
            (
                "Log Out",
                "Notifications will be disabled.\nAre you sure you want to log out?",
                "OK",
                "Cancel"
            );
        }
    }
}
