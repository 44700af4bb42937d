/*
 * Lets a user set a new password after a verification step, using the username, verification code
 * and country passed in through navigation parameters. The two password fields are
 * ValidatableObjects: the first must be non-empty, and the second must be non-empty and match the
 * first. SubmitResetPassword validates both and calls the authentication service's ResetPassword.
 * On success it navigates to the confirmation page in reset-password mode; otherwise it shows the
 * first error message in a dialog. Initialize must have supplied NavigationData before a submit,
 * since the username and code are read from it.
 */
using EnsureThat;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Navigation;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using brataVik.Validation;
using brataVik.Views.RegistrationLogin;
using Microsoft.AppCenter;
using Microsoft.Extensions.Logging;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// View model for resetting a user's password
    /// </summary>
    public class ResetPasswordPageViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _password;
        private ValidatableObject<string> _verifyPassword;

        private string _username;
        private bool _isValid;

        /// <summary>
        /// Property holding a string containing the user's password
        /// </summary>
        public ValidatableObject<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Property holding a string containing the confirmation for the user's password
        /// </summary>
        public ValidatableObject<string> VerifyPassword
        {
            get => _verifyPassword;
            set => SetProperty(ref _verifyPassword, value);
        }

        /// <summary>
        /// Property holding a string contanining an email username
        /// </summary>
        public string Username { get => _username; set => SetProperty(ref _username, value); }

        /// <summary>
        /// Property holding a country name
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Property flagged true when the object is valid
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        /// <summary>
        /// Navigation data containing page information for resetting
        /// </summary>
        public ResetPasswordPageNavigationData NavigationData { get; set; }

        #region Commands
        /// <summary>
        /// Command to validate the password
        /// </summary>
        public Command ValidatePasswordCommand { get; set; }

        /// <summary>
        /// Command to validate the password verification
        /// </summary>
        public Command ValidateVerifyPasswordCommand { get; set; }

        /// <summary>
        /// Command to submit reset password
        /// </summary>
        public Command SubmitResetPasswordCommand { get; }
        #endregion Commands

        /// <summary>
        /// Contructor overload
        /// </summary>
        /// <param name="appNavigationService">Navigation service</param>
        /// <param name="authenticationService">The service for login functionality</param>
        /// <param name="dialogService">Dialog service</param>
        public ResetPasswordPageViewModel(IAppNavigationService appNavigationService, IAuthenticationService authenticationService, IDialogService dialogService)
            : base(appNavigationService)
        {
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            SubmitResetPasswordCommand = new Command(async () => await SubmitResetPassword());
            SetValidationCommands();
            // Creates the password objects. Password and VerifyPassword return null until this
            // runs, and the validation commands read them only when executed.
            AddValidations();
            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// Inherited method to set and serve incoming data
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Reads the object stored under "resetpassworddata". SubmitResetPassword dereferences
            // it without a check, so the navigating page must supply this key.
            NavigationData = parameters.GetValue<ResetPasswordPageNavigationData>("resetpassworddata");
        }

        #region Methods
        private void SetValidationCommands()
        {
            // These commands run one field's validation each and discard the bool result.
            ValidatePasswordCommand = new Command(() => ValidatePassword());
            ValidateVerifyPasswordCommand = new Command(() => ValidateVerifyPassword());
        }

        private void AddValidations()
        {
            _password = new ValidatableObject<string>();
            _verifyPassword = new ValidatableObject<string>();

            // The new password has only a non-empty rule here. Any further constraints are left to
            // the authentication service.
            _password.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password is required."
            });

            _verifyPassword.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Verify Password is required."
            });

            // Password returns the _password object created above, and the match rule compares
            // against that object.
            _verifyPassword.ValidationRules.Add(new IsMatchingRule<string>(Password)
            {
                ValidationMessage = "Passwords must match."
            });
        }

        private async Task SubmitResetPassword()
        {
            IsBusy = true;
            // Written to the backing field, so no change notification is raised for IsValid here.
            // The IsValid read below still sees the new value.
            _isValid = Validate();
            // The username is taken from NavigationData, not from the Username property. It is
            // sent to App Center even when validation fails.
            string userName = this.NavigationData.Username;
            AppCenter.SetUserId(userName);

            if (IsValid)
            {
                _logger.LogDebug("Resetting password for contact with username: " + userName);

                // Sends the username, verification code and both password values. The inherited
                // HandleResponse processes the result before IsError is read.
                var response = HandleResponse(await _authenticationService.ResetPassword(userName, this.NavigationData.VerificationCode, Password.Value, VerifyPassword.Value));

                if (!IsError)
                {
                    // The country is forwarded from the navigation data, so the confirmation page
                    // gets the country the flow started with.
                    var navigationData = new ConfirmationPageNavigationData()
                    {
                        Username = userName,
                        Country = this.NavigationData.Country,
                        PageType = ConfirmationPageType.ResetPassword
                    };

                    await AppNavigationService.NavigateToAsync<ConfirmationPage, ConfirmationPageNavigationData>(navigationData);
                }
                else
                {
                    // Shows the first inherited error message, or null text when the list is
                    // empty.
                    await _dialogService.ShowErrorAsync("Error", ErrorMessages.FirstOrDefault(), "OK");
                }
            }

            // Reached on every path that does not throw, including failed validation, which shows
            // no dialog.
            IsBusy = false;
        }

        private bool Validate()
        {
            // Short-circuits: if the password fails, the verification field is not validated in
            // this pass.
            return ValidatePassword() && ValidateVerifyPassword();
        }

        private bool ValidatePassword()
        {
            return Password.Validate();
        }

        private bool ValidateVerifyPassword()
        {
            return VerifyPassword.Validate();
        }
        #endregion Methods
    }
}
