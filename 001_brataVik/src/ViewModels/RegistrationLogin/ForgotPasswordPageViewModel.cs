/*
 * Backs the forgot-password page. It holds a username and a country, each wrapped in a
 * ValidatableObject with its own rules, and exposes commands that the view binds to. Submitting
 * validates both fields and sends a reset request through the authentication service. On success
 * it moves to the confirmation page, carrying the username, the country and a ForgotPassword page
 * type. On error the first message is shown in a dialog. AddValidations writes the backing fields
 * directly, so the setters and their ChangeCanExecute calls run only when the view assigns a new
 * object.
 */
using System;
using EnsureThat;
using Microsoft.Extensions.Logging;
using brataVik.DTO;
using brataVik.DTO.Navigation;
using brataVik.Enum;
using brataVik.Exceptions;
using brataVik.Services.Interfaces;
using brataVik.Views.RegistrationLogin;
using Xamarin.Forms;
using brataVik.Validation;
using System.Threading.Tasks;
using System.Linq;

namespace brataVik.ViewModels.RegistrationLogin
{
    public class ForgotPasswordPageViewModel : BaseViewModel
    {
        private ValidatableObject<string> _username;

        /// <summary>
        /// Replacing the whole object calls ChangeCanExecute on the submit command. That command is
        /// built with no can-execute delegate, so this only raises the change notification; it
        /// never disables the command.
        /// </summary>
        public ValidatableObject<string> Username
        {
            get => _username;
            set
            {
                SetProperty(ref _username, value);
                SubmitForgotPasswordCommand.ChangeCanExecute();
            }
        }

        private ValidatableObject<EnumItem> _country;

        public ValidatableObject<EnumItem> Country
        {
            get => _country;
            set
            {
                SetProperty(ref _country, value);
                SubmitForgotPasswordCommand.ChangeCanExecute();
            }
        }

        private bool _isValid;

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        private Type _countryType;

        /// <summary>
        /// Hides the base member of the same name with `new`. The constructor sets it to the
        /// Country enum type, and Country.Value.Value is later cast to that enum.
        /// </summary>
        public new Type CountryType
        {
            get => _countryType;
            set => SetProperty(ref _countryType, value);
        }

        private readonly IAuthenticationService _authenticationService;
        private readonly IDialogService _dialogService;

        public Command SubmitForgotPasswordCommand { get; }

        public Command NavigateToLoginPageCommand { get; }

        #region --- Validation Commands ---
        /// <summary>
        /// Bound by the view to check one field at a time. The setters are public, but only
        /// SetValidationCommands assigns them, from the constructor.
        /// </summary>
        public Command ValidateUsernameCommand { get; set; }
        public Command ValidateCountryCommand { get; set; }
        #endregion

        public ForgotPasswordPageViewModel(IAuthenticationService authenticationService, IAppNavigationService appNavigationService, IDialogService dialogService) : base(appNavigationService)
        {
            _authenticationService = EnsureArg.IsNotNull(authenticationService, nameof(authenticationService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));

            CountryType = typeof(Country);

            // Command takes a plain action, so each command wraps its async method in an async
            // lambda.
            SubmitForgotPasswordCommand = new Command(async () => await RequestPasswordReset());

            NavigateToLoginPageCommand = new Command(async () => await NavigateToLoginPage());

            SetValidationCommands();
            AddValidations();
        }

        /// <summary>
        /// A failed request, such as one that found no connection, stays on this page with the
        /// error.
        /// </summary>
        private async Task RequestPasswordReset()
        {
            IsBusy = true;
            // Validate stops at the first failing field. A bad username leaves the country
            // unchecked, so the country's error state is not refreshed on that tap.
            IsValid = Validate();

            // Associate events with individual USERS instead
            Microsoft.AppCenter.AppCenter.SetUserId(Username.Value);

            if (IsValid)
            {
                // EnumItem.Value holds the enum value as an object, and this cast turns it back
                // into Country. It runs only after the country rule has passed, so Country.Value
                // is set.
                Country country = (Country)Country.Value.Value;
                HandleResponse(await _authenticationService.RequestPasswordReset(_username.Value, country));

                // IsError is read after HandleResponse has processed the reply, and only a reply
                // without an error navigates.
                if (!IsError)
                {
                    ConfirmationPageNavigationData confirmationData = new ConfirmationPageNavigationData
                    {
                        Username = _username.Value,
                        Country = country,
                        PageType = ConfirmationPageType.ForgotPassword
                    };

                    await AppNavigationService.NavigateToAsync<ConfirmationPage, ConfirmationPageNavigationData>(confirmationData);
                }
                else if (ErrorMessages?.FirstOrDefault() is string error)
                {
                    // Only the first message is shown. If ErrorMessages is null or empty, no
                    // dialog appears and the page stays as it is.
                    await _dialogService.ShowErrorAsync("Error", error, "OK");
                }
            }

            // Reached on the invalid path, after navigation and after the dialog closes, so the
            // busy flag is cleared once the awaited work is done.
            IsBusy = false;
        }

        private async Task NavigateToLoginPage()
        {
            await AppNavigationService.NavigateToAsync<LoginPage>();
        }

        private void SetValidationCommands()
        {
            ValidateUsernameCommand = new Command(() => ValidateUsername());
            ValidateCountryCommand = new Command(() => ValidateCountry());
        }

        private void AddValidations()
        {
            // Starts true and is recomputed only when a submit is tried.
            IsValid = true;

            _username = new ValidatableObject<string>();
            _country = new ValidatableObject<EnumItem>();

            // The username must be non-empty and in email format, and a country must be picked.
            _username.ValidationRules.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = "Username cannot be blank." });
            _username.ValidationRules.Add(new IsValidEmailRule<string>() { ValidationMessage = "Username format is incorrect." });

            _country.ValidationRules.Add(new IsNotNullOrEmptyRule<EnumItem>() { ValidationMessage = "Country is required." });
        }

        private bool Validate()
        {
            return ValidateUsername() &&
                   ValidateCountry();
        }

        private bool ValidateUsername()
        {
            return _username.Validate();
        }

        private bool ValidateCountry()
        {
            return _country.Validate();
        }
    }
}
