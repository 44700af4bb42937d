/*
 * Code-behind for the PIN setup page. The constructor loads the layout through
 * InitializeComponent. BuildPinPadInCode can instead build an equivalent page in code, using two
 * small factory helpers for the digit squares and keypad buttons. All state and behaviour come
 * from the bound PinSetupPageViewModel.
 */
using brataVik.Converters;
using brataVik.ViewModels;
using brataVik.ViewModels.RegistrationLogin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace brataVik.Views.RegistrationLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinSetupPage : BasePage
    {
        public PinSetupPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code, as an alternative to the XAML; the constructor does not
        /// call it. Every binding is a path resolved at runtime against the view model set as
        /// BindingContext, so a renamed property only fails silently as an unchanged view.
        /// </summary>
        private void BuildPinPadInCode()
        {
            var descriptionLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            descriptionLabel.SetBinding(Label.TextProperty, nameof(PinSetupPageViewModel.PinDescriptionLabel));

            // Six separate squares, one per PIN digit. These assignments replace whatever PinOne
            // to PinSix held before.
            PinOne = CreatePinLabel();
            PinTwo = CreatePinLabel();
            PinThree = CreatePinLabel();
            PinFour = CreatePinLabel();
            PinFive = CreatePinLabel();
            PinSix = CreatePinLabel();

            // one Way
            PinOne.SetBinding(Label.BackgroundColorProperty, new Binding("PinOneText", BindingMode.OneWay, converter: new PinLabelColourConverter()));
            // Each square's background colour comes from its matching text property, passed
            // through its own PinLabelColourConverter instance. OneWay means changes flow from the
            // view model to the square only, never back.
            PinTwo.SetBinding(Label.BackgroundColorProperty, new Binding("PinTwoText", BindingMode.OneWay, converter: new PinLabelColourConverter()));
            PinThree.SetBinding(Label.BackgroundColorProperty, new Binding("PinThreeText", BindingMode.OneWay, converter: new PinLabelColourConverter()));
            PinFour.SetBinding(Label.BackgroundColorProperty, new Binding("PinFourText", BindingMode.OneWay, converter: new PinLabelColourConverter()));
            PinFive.SetBinding(Label.BackgroundColorProperty, new Binding("PinFiveText", BindingMode.OneWay, converter: new PinLabelColourConverter()));
            PinSix.SetBinding(Label.BackgroundColorProperty, new Binding("PinSixText", BindingMode.OneWay, converter: new PinLabelColourConverter()));

            // The squares sit left to right in digit order, PinOne first.
            var pinRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { PinOne, PinTwo, PinThree, PinFour, PinFive, PinSix }
            };

            // The message text is fixed here. Only its visibility is bound, so the view model
            // controls when it shows but not what it says.
            var mismatchedLabel = new Label
            {
                Text = "PINs do not match",
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            mismatchedLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(PinSetupPageViewModel.PinMismatchedLabelVisibility));

            // Cancel and Delete bind both their command and their visibility, so the view model
            // can hide either one. The digit keys bind only a command.
            CancelButton = new Button { Text = "Cancel" };
            CancelButton.SetBinding(Button.CommandProperty, nameof(PinSetupPageViewModel.ButtonCancelCommand));
            CancelButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PinSetupPageViewModel.CancelButtonVisibility));

            DeleteButton = new Button { Text = "Delete" };
            DeleteButton.SetBinding(Button.CommandProperty, nameof(PinSetupPageViewModel.ButtonDeleteCommand));
            DeleteButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PinSetupPageViewModel.DeleteButtonVisibility));

            // Grid.Children.Add takes column then row, giving a 3-by-4 phone layout. For example,
            // "0" goes to (1, 3), the centre of the bottom row, between Cancel at (0, 3) and
            // Delete at (2, 3).
            var keypad = new Grid { HorizontalOptions = LayoutOptions.Center };
            keypad.Children.Add(CreateKeyButton("1", nameof(PinSetupPageViewModel.ButtonOneCommand)), 0, 0);
            keypad.Children.Add(CreateKeyButton("2", nameof(PinSetupPageViewModel.ButtonTwoCommand)), 1, 0);
            keypad.Children.Add(CreateKeyButton("3", nameof(PinSetupPageViewModel.ButtonThreeCommand)), 2, 0);
            keypad.Children.Add(CreateKeyButton("4", nameof(PinSetupPageViewModel.ButtonFourCommand)), 0, 1);
            keypad.Children.Add(CreateKeyButton("5", nameof(PinSetupPageViewModel.ButtonFiveCommand)), 1, 1);
            keypad.Children.Add(CreateKeyButton("6", nameof(PinSetupPageViewModel.ButtonSixCommand)), 2, 1);
            keypad.Children.Add(CreateKeyButton("7", nameof(PinSetupPageViewModel.ButtonSevenCommand)), 0, 2);
            keypad.Children.Add(CreateKeyButton("8", nameof(PinSetupPageViewModel.ButtonEightCommand)), 1, 2);
            keypad.Children.Add(CreateKeyButton("9", nameof(PinSetupPageViewModel.ButtonNineCommand)), 2, 2);
            keypad.Children.Add(CancelButton, 0, 3);
            keypad.Children.Add(CreateKeyButton("0", nameof(PinSetupPageViewModel.ButtonZeroCommand)), 1, 3);
            keypad.Children.Add(DeleteButton, 2, 3);

            // Assigning Content replaces the page's existing content, including anything
            // InitializeComponent loaded. The items stack top to bottom in the order listed.
            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 20,
                Children = { descriptionLabel, pinRow, mismatchedLabel, keypad }
            };
        }

        /// <summary>
        /// A blank 40-by-40 white square with no text. Its colour is changed later by the binding
        /// set in BuildPinPadInCode.
        /// </summary>
        private static Label CreatePinLabel()
        {
            return new Label
            {
                WidthRequest = 40,
                HeightRequest = 40,
                BackgroundColor = Color.White
            };
        }

        /// <summary>
        /// The command path is resolved against the BindingContext only at runtime. A misspelled
        /// path leaves the key with no command rather than raising an error.
        /// </summary>
        private static Button CreateKeyButton(string text, string commandPath)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
