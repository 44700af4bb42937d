/*
 * Code-behind for a chat page. On each appearance it gives the collection view a template selector
 * and gives the view model a command that scrolls to the newest message. The message editor's
 * focus handlers run that command. While the editor has focus, the Android soft-input mode is
 * switched to Resize, and the previous mode is put back on unfocus. On disappearing, ChatEditor's
 * binding context is cleared on the main thread.
 */
using System;
using System.Linq;
using brataVik.Controls;
using brataVik.Extensions;
using brataVik.Helpers;
using brataVik.TemplateSelectors;
using brataVik.ViewModels.Messages;
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using PlatformConfiguration = Xamarin.Forms.PlatformConfiguration;

namespace brataVik.Views.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Saved at focus so unfocus can restore it; if unfocus runs before any focus, it still
        /// holds the enum's default value.
        /// </summary>
        private PlatformConfiguration.AndroidSpecific
               .WindowSoftInputModeAdjust _priorSoftInputMode;

        public MessagesPage()
        {
            InitializeComponent();
            _logger = LoggingHelper.Log();
            MessageEditor.Focused += OnMessageEditorFocused;
            MessageEditor.Unfocused += OnMessageEditorUnfocused;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var context = BindingContext.Resolve<MessagesPageViewModel>(_logger);
            ChatCollectionView.ItemTemplate = new MessageTemplateSelector();

            // Replaced on every appearance and bound to the current context; until then it may be
            // null, which is why the focus handlers call it with ?.
            context.ScrollDownCommand = new Command(() =>
            {
                // Messages is only used as a gate; the scroll target comes from GroupedMessages,
                // and a null or empty grouping skips the scroll.
                if (context.Messages.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The groups are read after the 200 ms delay, so the scroll targets
                        // whatever is last at that moment.
                        await System.Threading.Tasks.Task.Delay(200);

                        var lastGroup = context.GroupedMessages?.LastOrDefault();

                        if (lastGroup != null)
                        {
                            // Scrolls to the last item of the last group, aligned to the end; the
                            // scroll is animated only on iOS.
                            ChatCollectionView.ScrollTo(
                                lastGroup.Last(),
                                lastGroup,
                                position: ScrollToPosition.End,
                                animate: Device.RuntimePlatform == Device.iOS);
                        }
                    });
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                ChatEditor.BindingContext = null;
            });
        }

        private void OnMessageEditorFocused(object sender, FocusEventArgs e)
        {
            _priorSoftInputMode = PlatformConfiguration.AndroidSpecific.Application.GetWindowSoftInputModeAdjust(Application.Current.On<PlatformConfiguration.Android>());
            PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<PlatformConfiguration.Android>(), PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            var context = BindingContext.Resolve<MessagesPageViewModel>(_logger);

            context.ScrollDownCommand?.Execute(null);
        }


        private void OnMessageEditorUnfocused(object sender, FocusEventArgs e)
        {
            // This runs before the null check, so the mode is restored even when the page has no
            // binding context.
            PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<PlatformConfiguration.Android>(), _priorSoftInputMode);

            if (BindingContext == null)
            {
                return;
            }
            
            var context = BindingContext.Resolve<MessagesPageViewModel>(_logger);

            context.ScrollDownCommand?.Execute(null);
        }
    }
}
