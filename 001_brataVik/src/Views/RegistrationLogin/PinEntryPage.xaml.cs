/*
 * Connects the PIN entry page's controls to its view model by property name. Six labels show one
 * PIN digit each, and the cancel and delete buttons take both their command and their visibility
 * from the view model. No source is given, so each binding reads from the page's BindingContext
 * and updates when that context raises change notifications.
 */
using brataVik.ViewModels.RegistrationLogin;
using Xamarin.Forms;

namespace brataVik.Views.RegistrationLogin
{
    /// <summary>
    /// Represents the UI for the PIN entry page.
    /// </summary>
    public partial class PinEntryPage : BasePage
    {
        /// <summary>
        /// Builds the page and binds the PIN digits and the
        /// cancel and delete buttons to the properties of
        /// the PinEntryPageViewModel.
        /// </summary>
        public PinEntryPage()
        {
            // This must run first, because it creates the named controls; the SetBinding calls
            // below would fail on controls that don't exist yet.
            InitializeComponent();

            // Using nameof makes the build fail on a renamed view-model property, where a literal
            // path would silently show nothing.
            PinOne.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinOneText));

            PinTwo.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinTwoText));

            PinThree.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinThreeText));

            PinFour.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinFourText));

            PinFive.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinFiveText));

            PinSix.SetBinding(
                    Label.TextProperty,
                    nameof(PinEntryPageViewModel.PinSixText));

            CancelButton.SetBinding(
                    Button.CommandProperty,
                    nameof(PinEntryPageViewModel.ButtonCancelCommand));

            // A button can hold several bindings at once, as long as each targets a different
            // property.
            CancelButton.SetBinding(
                    VisualElement.IsVisibleProperty,
                    nameof(PinEntryPageViewModel.CancelButtonVisibility));

            DeleteButton.SetBinding(
                    Button.CommandProperty,
                    nameof(PinEntryPageViewModel.ButtonDeleteCommand));

            // While the button is hidden it can't be tapped, even though its command stays bound.
            DeleteButton.SetBinding(
                    VisualElement.IsVisibleProperty,
                    nameof(PinEntryPageViewModel.DeleteButtonVisibility));
        }
    }
}
