/*
 * Fills a confirmation screen from the navigation data it receives and offers two ways out.
 * Initialize reads the data under the "confirmationdata" key and sets the header and two texts by
 * page type; only ForgotPassword also shows the code entry. The verification command reuses that
 * data's username and country, so it depends on Initialize having run first.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using brataVik.DTO.Navigation;
using brataVik.Enum;
using brataVik.Services.Interfaces;
using brataVik.Views.RegistrationLogin;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// Closing screen of registration, forgotten password and password reset; the page type
    /// passed in picks the texts, and only the forgotten-password flow offers the code entry.
    /// </summary>
    public class ConfirmationPageViewModel : BaseViewModel
    {
        private string _header;
        private string _primaryText;
        private string _secondaryText;
        private bool _isResetPasswordVisible;

        public ConfirmationPageViewModel(IAppNavigationService appNavigationService) : base(appNavigationService)
        {
            NavigateToVerificationPageCommand = new Command(async () => await NavigateToVerificationPage());
            NavigateToLoginPageCommand = new Command(async () => await NavigateToLoginPage());
        }

        /// <summary>
        /// Null until Initialize sets it from the navigation parameters.
        /// </summary>
        public ConfirmationPageNavigationData NavigationData { get; private set; }

        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public string PrimaryText
        {
            get => _primaryText;
            set => SetProperty(ref _primaryText, value);
        }

        public string SecondaryText
        {
            get => _secondaryText;
            set => SetProperty(ref _secondaryText, value);
        }

        public bool IsResetPasswordVisible
        {
            get => _isResetPasswordVisible;
            set => SetProperty(ref _isResetPasswordVisible, value);
        }

        public ICommand NavigateToVerificationPageCommand { get; }

        public ICommand NavigateToLoginPageCommand { get; }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The key must match the one AppNavigationService adds for this page.
            NavigationData = parameters.GetValue<ConfirmationPageNavigationData>("confirmationdata");

            // Missing data gives a null page type, which, like any type not listed, matches no
            // case, so all three texts stay null and the code entry stays hidden.
            switch (NavigationData?.PageType)
            {
                case ConfirmationPageType.Registration:
                    Header = "Registration Complete";
                    PrimaryText = "Your account has been created.";
                    SecondaryText = "You can now log in with your email and password.";
                    break;
                case ConfirmationPageType.ForgotPassword:
                    Header = "Check Your Email";
                    // Example: a username of "sam" gives "If an account exists for sam, a
                    // verification code has been sent to it."
                    PrimaryText = $"If an account exists for {NavigationData.Username}, a verification code has been sent to it.";
                    SecondaryText = "Enter the code to choose a new password.";
                    // No other case sets it, so for the other types it keeps its initial false.
                    IsResetPasswordVisible = true;
                    break;
                case ConfirmationPageType.ResetPassword:
                    Header = "Password Reset";
                    PrimaryText = "Your password has been reset.";
                    SecondaryText = "You can now log in with your new password.";
                    break;
            }
        }

        private async Task NavigateToVerificationPage()
        {
            // The username and country received with this page go on to the verification page,
            // with ResetPassword mode to match the ForgotPassword flow, the only case that shows
            // the code entry.
            await AppNavigationService.NavigateToAsync<VerificationCodePage, VerificationPageNavigationData>(new VerificationPageNavigationData
            {
                Username = NavigationData.Username,
                Country = NavigationData.Country,
                Mode = UserVerificationMode.ResetPassword
            });
        }

        private async Task NavigateToLoginPage()
        {
            // Login replaces the navigation stack instead of being pushed onto it, so the finished
            // flow's pages are not kept behind it.
            await AppNavigationService.ResetStackAndNavigateToAsync<LoginPage>();
        }
    }
}
