/*
 * Checks an email-format username and a selected country, then asks the registration service
 * whether that user has an invitation. On success it moves on to the verification-code page in
 * register mode. Each field is a ValidatableObject whose rules are set once in the constructor.
 * The per-field commands validate on demand, and VerifyUser validates both fields before calling
 * the service. IsBusy is raised around the remote call, and the form is emptied before navigating,
 * so the fields are blank if the page is shown again.
 */
using EnsureThat;
using brataVik.DTO;
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using brataVik.Validation;
using brataVik.Views.RegistrationLogin;
using Microsoft.AppCenter;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace brataVik.ViewModels.RegistrationLogin
{
    /// <summary>
    /// View model for capturing a user's username and country during the registration process
    /// </summary>
    public class PreRegistrationPageViewModel : BaseViewModel
    {
        private readonly IRegistrationService _registrationService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _username;
        private ValidatableObject<EnumItem> _country;

        private bool _isValid;
        private string _errorText;
        /// <summary>
        /// Holds the Country enum's Type, set in the constructor and exposed through CountryType
        /// for binding.
        /// </summary>
        private Type _countryType;

        /// <summary>
        /// Property holding a string containing the email username
        /// </summary>
        public ValidatableObject<string> Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        /// <summary>
        /// Property holding a country enumeration value
        /// </summary>
        public ValidatableObject<EnumItem> Country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        /// <summary>
        /// Property flagged true when the object is valid
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        /// <summary>
        /// Property holding an error text regarding the current request
        /// </summary>
        public string ErrorText { get => _errorText; set => SetProperty(ref _errorText, value); }

        public Type CountryType { get => _countryType; set => SetProperty(ref _countryType, value); }

        /// <summary>
        /// Command to validate the username
        /// </summary>
        public Command ValidateUsernameCommand { get; set; }

        /// <summary>
        /// Command to validate the country
        /// </summary>
        public Command ValidateCountryCommand { get; set; }

        /// <summary>
        /// Command to verify and navigate to next page
        /// </summary>
        public Command VerifyAndNavigateCommand { get; }

        /// <summary>
        /// Command to navigate to the login page
        /// </summary>
        public Command NavigateToLoginPageCommand { get; }

        /// <summary>
        /// Contructor overload
        /// </summary>
        /// <param name="appNavigationService">Navigation service</param>
        /// <param name="registrationService">The registration service where user invitations are verified</param>
        public PreRegistrationPageViewModel(IAppNavigationService appNavigationService, IRegistrationService registrationService)
            : base(appNavigationService)
        {
            _registrationService = EnsureArg.IsNotNull(registrationService, nameof(registrationService));

            VerifyAndNavigateCommand = new Command(async () => await VerifyUser());
            NavigateToLoginPageCommand = new Command(async () => await NavigateToLoginPage());
            _logger = LoggingHelper.Log();
            _countryType = typeof(Country);

            SetValidationCommands();
            // Creates the two ValidatableObject instances and their rules. Username and Country
            // return null until this has run.
            AddValidations();
        }

        private async Task VerifyUser()
        {
            // Short-circuits: when the username fails, the country is not validated in this pass.
            bool isLocallyValid = ValidateLocally();

            if (!isLocallyValid)
            {
                return;
            }

            // The App Center user id is set only after both local checks pass.
            AppCenter.SetUserId(Username.Value);
            IsBusy = true;

            // Country.Value is the selected EnumItem, and its Value is cast to the Country enum.
            // The service result passes through the inherited HandleResponse before Success is
            // read.
            var response = HandleResponse(await _registrationService.VerifyUserInvitation(Username.Value, (Country)Country.Value.Value));
            IsValid = response.Success;

            if (IsValid)
            {
                // Username and country are copied out first because ClearControls wipes the values
                // they are read from.
                string username = Username.Value;
                Country country = (Country)Country.Value.Value;
                ClearControls();

                var navigationData = new VerificationPageNavigationData()
                {
                    Username = username,
                    Country = country,
                    Mode = UserVerificationMode.Register
                };

                await AppNavigationService.NavigateToAsync<VerificationCodePage, VerificationPageNavigationData>(navigationData);
            }

            // Reached whether or not verification succeeded, so the busy flag always drops once
            // the call and any navigation have completed.
            IsBusy = false;
        }

        private async Task NavigateToLoginPage()
        {
            // Uses the stack-resetting navigation rather than a push onto the current stack.
            await AppNavigationService.ResetStackAndNavigateToAsync<LoginPage>();
        }

        private void ClearControls()
        {
            // Values are reset and the error lists replaced, so no earlier messages stay bound to
            // the fields.
            Username.Value = string.Empty;
            Country.Value = null;
            Username.Errors = new List<string>();
            Country.Errors = new List<string>();
        }

        private void SetValidationCommands()
        {
            // Each command discards the bool its validation method returns.
            ValidateUsernameCommand = new Command(() => ValidateUsername());
            ValidateCountryCommand = new Command(() => ValidateCountry());
        }

        private void AddValidations()
        {
            // IsValid starts true, so the form is not reported invalid before the first
            // verification.
            IsValid = true;
            // Backing fields are assigned directly, without SetProperty, while still inside the
            // constructor.
            _username = new ValidatableObject<string>();
            _country = new ValidatableObject<EnumItem>();

            // Username rules are added in this order: not blank first, then email format.
            _username.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Username cannot be blank."
            });

            _username.ValidationRules.Add(new IsValidEmailRule<string>
            {
                ValidationMessage = "Username format is incorrect."
            });

            // The country only needs a selected item, and a null EnumItem fails this rule.
            _country.ValidationRules.Add(new IsNotNullOrEmptyRule<EnumItem>
            {
                ValidationMessage = "Country is required."
            });
        }

        private bool ValidateLocally()
        {
            return ValidateUsername() && ValidateCountry();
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
