/*
 * A chat command page that, each time it appears, reloads chat commands through its binding
 * context resolved as the chat command view model.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Xamarin.Forms.Xaml;

using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.ViewModels.Messages;
using brataVik.Controls;

namespace brataVik.Views.Messages
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatCommandPage : EnvironmentContextBasePage
    {
        private readonly ILogger _logger;

        public ChatCommandPage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the commands again.
            await this.BindingContext.Resolve<ChatCommandPageViewModel>(this._logger).ReloadChatCommands();
        }
    }
}
