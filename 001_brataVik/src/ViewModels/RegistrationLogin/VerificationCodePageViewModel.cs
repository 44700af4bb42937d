/*
 * Drives the screen where a user enters a verification code, either to register or to reset a
 * password, as chosen by the navigation data's Mode. Initialize must run first, because Username,
 * Country and VerificationMode all read NavigationData. CheckVerificationCode validates the input
 * locally, has the registration service check the code, and on success forwards the username,
 * country and code to the registration or reset-password page. An expired-code error sets
 * IsExpired. ResendVerificationCode then requests a new code from the registration or
 * authentication service, depending on the mode, and clears IsExpired on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using brataVik.Constants;
using brataVik.DTO.Navigation;
using brataVik.Validation;
using brataVik.ViewModels.RegistrationLogin;
using EnsureThat;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using brataVik.Views.RegistrationLogin;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    public class VerificationCodePageViewModel : BaseViewModel
    {
        private readonly IRegistrationService _registrationService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _verificationCode;
        private bool _isValid;
        /// <summary>
        /// Set from the response data in register mode and sent with a resend. It stays Guid.Empty
        /// until a response sets it.
        /// </summary>
        private Guid _inviteId;
        private bool _isExpired;
        private string _loginPageButtonLabel;

        public ValidatableObject<string> VerificationCode
        {
            get => _verificationCode;
            set => SetProperty(ref _verificationCode, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public bool IsExpired
        {
            get => _isExpired;
            set => SetProperty(ref _isExpired, value);
        }

        public Guid InviteId
        {
            get => _inviteId;
            set => SetProperty(ref _inviteId, value);
        }

        public string LoginPageButtonLabel
        {
            get => _loginPageButtonLabel;
            set => SetProperty(ref _loginPageButtonLabel, value);
        }

        /// <summary>
        /// These properties read NavigationData on every access, so using them before Initialize
        /// throws NullReferenceException.
        /// </summary>
        public string Username => NavigationData.Username;

        public Country Country => NavigationData.Country;

        public VerificationPageNavigationData NavigationData { get; set; }

        public UserVerificationMode VerificationMode => NavigationData.Mode;
        public Command SubmitVerificationCodeCommand { get; }
        public Command ResendVerificationCodeCommand { get; }
        public Command NavigateToLoginPageCommand { get; }

        /// <summary>
        /// Unlike the other commands it has a setter, because SetValidationCommand assigns it after
        /// construction.
        /// </summary>
        public Command ValidateVerificationCodeCommand { get; set; }


        public VerificationCodePageViewModel(IAppNavigationService appNavigationService, IRegistrationService registrationService,
            IAuthenticationService authenticationService, IDialogService dialogService)
            : base(appNavigationService)
        {
            Ensure.That(registrationService, nameof(registrationService)).IsNotNull();
            Ensure.That(authenticationService, nameof(authenticationService)).IsNotNull();
            Ensure.That(dialogService, nameof(dialogService)).IsNotNull();

            // The lambdas run only when invoked, so creating the commands before the service
            // fields are assigned is harmless.
            SubmitVerificationCodeCommand = new Command(async () => await CheckVerificationCode());
            ResendVerificationCodeCommand = new Command(async () => await ResendVerificationCode());
            NavigateToLoginPageCommand = new Command(async () => await NavigateToLoginPage());

            _registrationService = registrationService;
            _authenticationService = authenticationService;
            _dialogService = dialogService;
            _logger = LoggingHelper.Log();
            SetValidationCommand();
            // Creates _verificationCode. It must run in the constructor so that the bound
            // VerificationCode and the later reads of its Value are non-null.
            AddValidation();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The key is "verificationcodedata"; the page that navigates here has to pass
            // the data under this exact string.
            NavigationData = parameters.GetValue<VerificationPageNavigationData>("verificationcodedata");
            // Register mode shows "ALREADY REGISTERED?". Every other mode shows "REMEMBERED
            // PASSWORD?".
            LoginPageButtonLabel = VerificationMode == UserVerificationMode.Register ? "ALREADY REGISTERED?" : "REMEMBERED PASSWORD?";
        }

        private async Task CheckVerificationCode()
        {
            // AppCenter is tagged with the username before local validation, so even an empty
            // submission sets it.
            Microsoft.AppCenter.AppCenter.SetUserId(Username);
            // Returns before IsBusy is set, so an empty code never reaches the service.
            if (!ValidateVerificationCode())
                return;

            IsBusy = true;
            // The branch below depends on IsError and ErrorMessages as they stand after
            // HandleResponse runs. Success and Data come from the returned response.
            var response = HandleResponse(await _registrationService.ValidateVerificationCode(VerificationCode.Value, Username, VerificationMode, Country));
            IsValid = response.Success;

            if (IsError)
            {
                _logger.LogDebug($"Error(s) received during validating code: {ErrorMessages.FirstOrDefault()}");
                // Clears the entry so the user must type a new code after any error.
                VerificationCode.Value = string.Empty;

                // Only these two expiry errors set IsExpired. Any other error leaves it as it was.
                if (ErrorMessages.Contains(HubConstants.ApiErrors.ExpiredRegistrationVerificationCode) ||
                    ErrorMessages.Contains(HubConstants.ApiErrors.ExpiredResetPasswordVerificationCode))
                {
                    if (VerificationMode == UserVerificationMode.Register)
                        InviteId = response.Data.Id;

                    IsExpired = true;
                }
            }
            else
            {
                _logger.LogDebug($"Verification code validated for user: {Username}");

                if (VerificationMode == UserVerificationMode.Register)
                {
                    InviteId = response.Data.Id;

                    // The registration page receives the verified code and invite id. The reset
                    // page below gets no invite id.
                    var registrationData = new RegistrationPageNavigationData
                    {
                        Username = Username,
                        Country = Country,
                        VerificationCode = VerificationCode.Value,
                        InviteId = InviteId
                    };

                    await AppNavigationService.NavigateToAsync<RegistrationPage, RegistrationPageNavigationData>(registrationData);
                }
                else
                {
                    var resetData = new ResetPasswordPageNavigationData
                    {
                        Username = Username,
                        Country = Country,
                        VerificationCode = VerificationCode.Value
                    };

                    await AppNavigationService.NavigateToAsync<ResetPasswordPage, ResetPasswordPageNavigationData>(resetData);
                }
            }

            IsBusy = false;
        }

        private async Task ResendVerificationCode()
        {
            IsBusy = true;
            // Clears messages left over from an earlier check before the new request.
            ErrorMessages = new string[] { };

            // Register mode resends using InviteId, which is Guid.Empty if no response has set it.
            // Other modes request a password reset by username and country instead.
            var response = VerificationMode == UserVerificationMode.Register ?
                await _registrationService.ResendVerificationCode(Username, InviteId) :
                await _authenticationService.RequestPasswordReset(Username, Country);

            HandleResponse(response);

            if (IsError)
            {
                _logger.LogDebug($"Error/s received during resending code: {ErrorMessages.FirstOrDefault()}");
                await _dialogService.ShowErrorAsync("Error", ErrorMessages.FirstOrDefault(), "OK");
            }
            else
            {
                _logger.LogDebug($"Verification code resent.");
                IsExpired = false;
                // The success notice uses the same dialog call as errors, with the title
                // "Success".
                await _dialogService.ShowErrorAsync("Success", "Verification code was sent.", "OK");
            }

            IsBusy = false;
        }

        private async Task NavigateToLoginPage()
        {
            // Resetting the stack means back navigation cannot return to this page.
            await AppNavigationService.ResetStackAndNavigateToAsync<LoginPage>();
        }

        private bool ValidateVerificationCode()
        {
            // Runs the rules in ValidationRules. The only rule added is not-null-or-empty, so null
            // or "" fails.
            return _verificationCode.Validate();
        }

        private void SetValidationCommand()
        {
            ValidateVerificationCodeCommand = new Command(() =>
            {
                ValidateVerificationCode();
            });
        }

        private void AddValidation()
        {
            // Starts true and is overwritten by the service response's Success on each submission.
            IsValid = true;
            _verificationCode = new ValidatableObject<string>();

            _verificationCode.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Verification code cannot be empty."
            });
        }
    }
}
