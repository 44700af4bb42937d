using brataVik.ViewModels.CreateChat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brataVik.Helpers;
using brataVik.Models;
using Microsoft.Extensions.Logging;

namespace brataVik.Views.CreateChat
{
    /// <summary>
    /// Create a chat page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateChatPage : EnvironmentContextBasePage
    {
        /// <summary>
        /// Set once in the constructor; readonly keeps it from being replaced afterwards.
        /// </summary>
        private readonly ILogger _logger;

        public CreateChatPage()
        {
            // Builds the layout declared in the page's XAML, so elements defined there exist
            // before anything later in the constructor touches them.
            InitializeComponent();

            _logger = LoggingHelper.Log();
        }
    }
}
