/*
 * Shows the About table and, once the view model has refreshed its statistics, strips the
 * diagnostic rows when the view model says they should stay hidden. OnAppearing resolves an
 * AboutPageViewModel from the binding context, awaits UpdateStatistics, then removes the
 * last-build row, the usage metrics section and the debug section on the main thread. The builder
 * methods assemble the same sections in code: key/value rows bound to view model paths, editable
 * minute rows that swap a label for an entry and Save button, and tappable legal links bound to
 * commands. Back-button presses are consumed, so the hardware back button does not leave the page.
 */
using Microsoft.Extensions.Logging;
using System;
using Xamarin.Forms;
using brataVik.Helpers;
using brataVik.ViewModels;
using brataVik.Extensions;
using System.Reflection;
using Xamarin.Forms.Xaml;
using brataVik.Converters;

namespace brataVik.Views
{
    /// <summary>
    ///     About Page class.
    ///   <para>
    ///     <see cref="T:Xamarin.Forms.ContentPage" />
    ///              used to show users the app's version, build details, usage metrics, and links to EULA, Privacy Policy, and Licenses.
    ///             </para>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : BasePage
    {
        /// <summary>
        /// Obtained once per page and handed to Resolve on every appearance.
        /// </summary>
        readonly ILogger _logger;

		public AboutPage()
        {
			InitializeComponent();
            _logger = LoggingHelper.Log();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The resolved view model drives both the statistics refresh and the visibility choice
            // below.
            var vm = BindingContext.Resolve<AboutPageViewModel>(_logger);
            // Awaited first so that ShowDiagnosticInfo is read only after the refresh has
            // finished.
            await vm.UpdateStatistics();

            // The table is changed on the main thread because the code after the await may resume
            // on another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!vm.ShowDiagnosticInfo)
                {
                    // The row is removed from Root[0]; in the code-built table the Build section
                    // is the first one in the root, which this index relies on.
                    if (Build != null && LastBuildOn != null)
                    {
                        AboutTable.Root[0].Remove(LastBuildOn);
                    }

                    // Each section is null-checked, so one that is absent is skipped rather than
                    // passed to Remove.
                    if (UsageMetrics != null)
                    {
                        AboutTable.Root.Remove(UsageMetrics);
                    }

                    if (Debug != null)
                    {
                        AboutTable.Root.Remove(Debug);
                    }
                }
            });
        }

        /// <summary>
        /// Returning true marks the press as handled, so the back button never pops this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// The same table built in code, kept from the page's earlier code-built form; the page is
        /// built from AboutPage.xaml, so nothing calls this. The style dictionary must be merged into
        /// Resources before the three style lookups below, or the key lookups fail.
        /// </summary>
        private void BuildAboutTableInCode() {
            // One converter instance is shared by the converter dictionary and every editable
            // cell.
            var inverseBooleanConverter = new InverseBooleanConverter();

            var styles = new ResourceDictionary();
            // Loads the style XAML from this assembly; the three keyed label styles looked up
            // below come from it.
            styles.SetAndLoadSource(new Uri("/Styles/AboutPageStyles.xaml;assembly=brataVik", UriKind.RelativeOrAbsolute), "Styles/AboutPageStyles.xaml", typeof(AboutPage).GetTypeInfo().Assembly, null);
            var converters = new ResourceDictionary { { "InverseBooleanConverter", inverseBooleanConverter } };

            // The header text follows the Title property of the binding context.
            this.SetBinding(BasePage.HeaderTextProperty, "Title");
            Resources.Add(styles);
            Resources.Add(converters);

            var keyStyle = (Style)Resources["AboutKeyLabelStyle"];
            var valueStyle = (Style)Resources["AboutValueLabelStyle"];
            var legalStyle = (Style)Resources["AboutLegalLabelStyle"];

            // Held in a field so OnAppearing can remove this single row without dropping the rest
            // of the Build section.
            LastBuildOn = CreateKeyValueCell("Last Built On:", "LastBuildTime", keyStyle, valueStyle);
            LastBuildOn.StyleId = "LastBuildOn";

            Build = new TableSection("BUILD") {
                CreateKeyValueCell("Version:", "SystemVersion", keyStyle, valueStyle),
                LastBuildOn,
                CreateKeyValueCell("Environment:", "Environment", keyStyle, valueStyle)
            };

            UsageMetrics = new TableSection("USAGE METRICS") {
                CreateKeyValueCell("Total Chat Rooms:", "TotalChatRooms", keyStyle, valueStyle),
                CreateKeyValueCell("Total Messages:", "TotalChatMessages", keyStyle, valueStyle)
            };

            // Placed in column 0 of two equal star columns, the button takes the left half of the
            // row.
            var sendDebugInfoButton = new Button { Text = "Send Debug Info" };
            sendDebugInfoButton.SetBinding(Button.CommandProperty, "SendDebugInfoCommand");
            var sendDebugInfoGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { sendDebugInfoButton }
            };

            // The max lengths cap the digits typed: 3 allows at most 999 minutes, 4 allows at most
            // 9999.
            Debug = new TableSection("DEBUG") {
                CreateEditableCell("Auto Logout (no PIN):", "AutoLogoutInactivityTimeMinutes", "AutoLogoutInactivityTimeEditMode", "EditAutoLogoutInactivityTimeCommand", "SaveAutoLogoutInactivityTimeCommand", 3, keyStyle, valueStyle, inverseBooleanConverter),
                CreateEditableCell("Auto Logout (PIN):", "PinAutoLogoutInactivityTimeMinutes", "PinAutoLogoutInactivityTimeEditMode", "EditPinAutoLogoutInactivityTimeCommand", "SavePinAutoLogoutInactivityTimeCommand", 4, keyStyle, valueStyle, inverseBooleanConverter),
                CreateEditableCell("PIN Trigger:", "PinInactivityTimeMinutes", "PinInactivityTimeEditMode", "EditPinInactivityTimeCommand", "SavePinInactivityTimeCommand", 4, keyStyle, valueStyle, inverseBooleanConverter),
                new ViewCell { View = sendDebugInfoGrid }
            };

            var legal = new TableSection("LEGAL") {
                CreateLinkCell("End User License Agreement (EULA)", "EndUserLicenseAgreementCommand", "https://docs.example/app/eula", legalStyle),
                CreateLinkCell("Licenses", "LicensesCommand", null, legalStyle),
                CreateLinkCell("Privacy Policy", "PrivacyPolicyCommand", "https://docs.example/app/privacy-policy", legalStyle)
            };

            // Section order puts Build at index 0, matching the Root[0] removal in OnAppearing.
            AboutTable = new TableView {
                Intent = TableIntent.Data,
                Root = new TableRoot { Build, UsageMetrics, Debug, legal }
            };
            AboutTable.StyleId = "AboutTable";

            Content = new StackLayout { Children = { AboutTable } };
        }

        private static ViewCell CreateKeyValueCell(string caption, string valuePath, Style keyStyle, Style valueStyle) {
            var keyLabel = new Label { Text = caption, Style = keyStyle };

            var valueLabel = new Label();
            // The path is resolved against the cell's inherited binding context, the page's view
            // model.
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            valueLabel.Style = valueStyle;
            Grid.SetColumn(valueLabel, 1);

            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { keyLabel, valueLabel }
            };

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Builds a three-column row (0.6/0.2/0.2 of the width) whose label and entry share column
        /// 1 and show in turn. When the edit-mode property is false the label shows and tapping it
        /// runs the edit command; when it is true the inverse converter hides the label while the
        /// entry and the Save button, bound to the save command, appear.
        /// </summary>
        private static ViewCell CreateEditableCell(string caption, string minutesPath, string editModePath, string editCommandPath, string saveCommandPath, int maxLength, Style keyStyle, Style valueStyle, IValueConverter inverseBooleanConverter) {
            var keyLabel = new Label { Text = caption, VerticalTextAlignment = TextAlignment.Center, Style = keyStyle };

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, minutesPath);
            valueLabel.VerticalTextAlignment = TextAlignment.Center;
            valueLabel.Style = valueStyle;
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(editModePath, converter: inverseBooleanConverter));
            var editTap = new TapGestureRecognizer();
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, editCommandPath);
            valueLabel.GestureRecognizers.Add(editTap);

            var entry = new Entry();
            // Entry.Text binds two-way by default, so typed digits write back to the same minutes
            // property the label displays.
            entry.SetBinding(Entry.TextProperty, minutesPath);
            entry.MaxLength = maxLength;
            // The numeric keyboard and MaxLength together limit input to a few digits, though they
            // do not stop non-digit characters on every platform.
            entry.Keyboard = Keyboard.Numeric;
            Grid.SetColumn(entry, 1);
            entry.SetBinding(VisualElement.IsVisibleProperty, editModePath);

            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, saveCommandPath);
            Grid.SetColumn(saveButton, 2);
            saveButton.SetBinding(VisualElement.IsVisibleProperty, editModePath);

            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) }
                },
                Children = { keyLabel, valueLabel, entry, saveButton }
            };

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Builds a styled label whose tap runs the bound command.
        /// </summary>
        private static ViewCell CreateLinkCell(string text, string commandPath, string commandParameter, Style legalStyle) {
            var label = new Label { Text = text, Style = legalStyle };

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            // The parameter is only set when one is given, so the Licenses link runs its command
            // with no parameter while the EULA and privacy links pass their address.
            if (commandParameter != null) {
                tap.CommandParameter = commandParameter;
            }
            label.GestureRecognizers.Add(tap);

            return new ViewCell { View = label };
        }
    }
}
