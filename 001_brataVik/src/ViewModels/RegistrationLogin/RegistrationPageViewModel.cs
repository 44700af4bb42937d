/*
 * Completes registration for a user whose email and country arrive through navigation parameters,
 * together with an invite code and id. The page collects a first name, a last name and a password
 * typed twice, each held in a ValidatableObject with rules set in the constructor.
 * SubmitRegistration validates all four fields and sends a RegisterUserRequestData to the
 * registration service. On success it stores the user as a local Contact and opens the
 * confirmation page; on failure it shows the first error message in a dialog. Initialize must run
 * before submission, because the request reads invite data from NavigationData.
 */
using EnsureThat;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.DTO;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;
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
    /// View model for registering as a new user
    /// </summary>
    public class RegistrationPageViewModel : BaseViewModel
    {
        private readonly IContactService _contactService;
        private readonly IRegistrationService _registrationService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        private ValidatableObject<string> _firstName;
        private ValidatableObject<string> _lastName;
        private ValidatableObject<string> _password;
        private ValidatableObject<string> _verifyPassword;

        /// <summary>
        /// Username and country are not typed on this page. Initialize copies them from
        /// NavigationData.
        /// </summary>
        private string _username;
        private Country _country;
        private string _countryDisplay;

        private bool _isValid;

        /// <summary>
        /// Property holding a string containing the email username
        /// </summary>
        public string Username { get => _username; set => SetProperty(ref _username, value); }

        /// <summary>
        /// Property holding the user's country of residency
        /// </summary>
        public Country Country
        {
            get => _country;
            set
            {
                // Stored straight into the field with no change notification. Only CountryDisplay
                // notifies the view.
                _country = value;

                // Finds the enum member named by value.ToString() and reads its DisplayAttribute,
                // so the view shows the attribute's name instead of the identifier. The value must
                // be a named member that carries that attribute. An undefined numeric value yields
                // no member and memInfo[0] throws, and a member without the attribute makes
                // First() throw.
                Type type = value.GetType();
                var memInfo = type.GetMember(value.ToString());
                var attributes = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                // GetName returns the attribute's Name, localized through its ResourceType when
                // one is set.
                CountryDisplay = ((System.ComponentModel.DataAnnotations.DisplayAttribute)attributes.First()).GetName();
            }
        }

        /// <summary>
        /// Property holding the user's display-ready country name
        /// </summary>
        public string CountryDisplay { get => _countryDisplay; set => SetProperty(ref _countryDisplay, value); }

        /// <summary>
        /// Property holding the first name
        /// </summary>
        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        /// <summary>
        /// Property holding the last name
        /// </summary>
        public ValidatableObject<string> LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        /// <summary>
        /// Property holding the user password
        /// </summary>
        public ValidatableObject<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Property holding the verification for the password
        /// </summary>
        public ValidatableObject<string> VerifyPassword
        {
            get => _verifyPassword;
            set => SetProperty(ref _verifyPassword, value);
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
        /// Object for used to store data to validate
        /// </summary>
        public RegistrationPageNavigationData NavigationData { get; set; }

        /// <summary>
        /// Command to validate the first name
        /// </summary>
        public Command ValidateFirstNameCommand { get; set; }

        /// <summary>
        /// Command to validate the last name
        /// </summary>
        public Command ValidateLastNameCommand { get; set; }

        /// <summary>
        /// Command to validate the password
        /// </summary>
        public Command ValidatePasswordCommand { get; set; }

        /// <summary>
        /// Command to validate the password verification
        /// </summary>
        public Command ValidateVerifyPasswordCommand { get; set; }

        /// <summary>
        /// Command to submit the registration
        /// </summary>
        public Command SubmitRegistrationCommand { get; }

        /// <summary>
        /// Command to navigate to the login page
        /// </summary>
        public Command NavigateToLoginPageCommand { get; }

        /// <summary>
        /// Contructor overload
        /// </summary>
        /// <param name="appNavigationService">Navigation service</param>
        /// <param name="contactService">The service used to get contacts to be saved locally</param>
        /// <param name="dialogService">Dialog service</param>
        /// <param name="registrationService">The registration service to add a new user</param>
        public RegistrationPageViewModel(IAppNavigationService appNavigationService, IContactService contactService, IDialogService dialogService, IRegistrationService registrationService)
            : base(appNavigationService)
        {
            // The two commands wrap async methods, so Execute returns before the awaited work
            // finishes.
            SubmitRegistrationCommand = new Command(async () => await SubmitRegistration());
            NavigateToLoginPageCommand = new Command(async () => await NavigateToLoginPage());
            _contactService = EnsureArg.IsNotNull(contactService, nameof(contactService));
            _dialogService = EnsureArg.IsNotNull(dialogService, nameof(dialogService));
            _registrationService = EnsureArg.IsNotNull(registrationService, nameof(registrationService));
            _logger = LoggingHelper.Log();

            SetValidationCommands();
            // Builds the four ValidatableObject instances, whose properties are null before this
            // call. The verify-password rule needs _password to exist already.
            AddValidations();
            this.Title = "Complete Your Registration";
        }

        /// <summary>
        /// Inherited method to set and serve incoming data
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The key must match the one used by the navigating page. The next two lines
            // dereference NavigationData at once, so the parameter has to be present.
            NavigationData = parameters.GetValue<RegistrationPageNavigationData>("registrationdata");
            Username = this.NavigationData.Username;
            // Assigning through the property setter also fills CountryDisplay.
            Country = this.NavigationData.Country;
        }

        private async Task SubmitRegistration()
        {
            IsBusy = true;
            // Validate short-circuits in the order first name, last name, password, verification,
            // so fields after the first failure are not validated in this pass.
            IsValid = Validate();
            // The App Center user id is set on every submit, whether or not validation passed.
            AppCenter.SetUserId(Username);

            if (IsValid)
            {
                // The invite code and id come from the navigation data read in Initialize. Both
                // password values are sent to the service.
                var registerUserRequestData = new RegisterUserRequestData()
                {
                    EmailAddress = Username,
                    FirstName = FirstName.Value,
                    LastName = LastName.Value,
                    InviteCode = NavigationData.VerificationCode,
                    InviteId = NavigationData.InviteId,
                    Password = Password.Value,
                    VerifyPassword = VerifyPassword.Value
                };

                var response = HandleResponse(await _registrationService.RegisterUser(registerUserRequestData));

                // Branches on the inherited IsError state once HandleResponse has processed the
                // service result.
                if (!IsError)
                {
                    // Logged at Debug level, so whether it appears depends on the logger's minimum
                    // level.
                    _logger.LogDebug("Registering contact with username: " + Username);

                    var tempContact = new Contact()
                    {
                        UserName = Username,
                        FirstName = FirstName.Value,
                        LastName = LastName.Value
                    };

                    // Awaited before navigation, so the contact has been handed to the contact
                    // service by the time the confirmation page opens. If this call throws,
                    // navigation does not happen.
                    await _contactService.AddAsync(tempContact);

                    // Carries the username and country, plus a page type telling the confirmation
                    // page that this came from registration.
                    var confirmationData = new ConfirmationPageNavigationData()
                    {
                        Username = Username,
                        Country = Country,
                        PageType = ConfirmationPageType.Registration
                    };

                    await AppNavigationService.NavigateToAsync<ConfirmationPage, ConfirmationPageNavigationData>(confirmationData);
                }
                else
                {
                    // ErrorMessages belongs to the base class. FirstOrDefault yields null when it
                    // is empty, and that null becomes the dialog text.
                    await _dialogService.ShowErrorAsync("Error", ErrorMessages.FirstOrDefault(), "OK");
                }
            }

            // Also reached when validation fails. In that case no service call is made and no
            // dialog is shown.
            IsBusy = false;
        }

        private async Task NavigateToLoginPage()
        {
            // Resets the navigation stack instead of pushing the login page on top of this one.
            await AppNavigationService.ResetStackAndNavigateToAsync<LoginPage>();
        }

        private void SetValidationCommands()
        {
            // Each command runs one field's validation and discards its bool result, so the view
            // can check fields one at a time.
            ValidateFirstNameCommand = new Command(() => ValidateFirstName());
            ValidateLastNameCommand = new Command(() => ValidateLastName());
            ValidatePasswordCommand = new Command(() => ValidatePassword());
            ValidateVerifyPasswordCommand = new Command(() => ValidatePasswordVerification());
        }

        private void AddValidations()
        {
            _firstName = new ValidatableObject<string>();
            _lastName = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            _verifyPassword = new ValidatableObject<string>();

            _firstName.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "First Name is required."
            });

            // The limits are 20 characters for the first name and 30 for the last. The same number
            // is formatted into the message, giving for example "First Name must be '20'
            // characters or less."
            _firstName.ValidationRules.Add(new MaxCharacterLengthRule<string>(20)
            {
                ValidationMessage = string.Format("First Name must be '{0}' characters or less.", 20)
            });

            _lastName.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Last Name is required."
            });

            _lastName.ValidationRules.Add(new MaxCharacterLengthRule<string>(30)
            {
                ValidationMessage = string.Format("Last Name must be '{0}' characters or less.", 30)
            });

            // The password has only a non-empty rule here. Any further constraints are left to the
            // registration service.
            _password.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password is required."
            });

            _verifyPassword.ValidationRules.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Verify Password is required."
            });

            // The rule receives the object the Password getter returns at this point, so _password
            // must be created above this line.
            _verifyPassword.ValidationRules.Add(new IsMatchingRule<string>(Password)
            {
                ValidationMessage = "Passwords must match."
            });
        }

        private bool Validate()
        {
            return ValidateFirstName() && ValidateLastName() && ValidatePassword() && ValidatePasswordVerification();
        }

        private bool ValidateFirstName()
        {
            return FirstName.Validate();
        }

        private bool ValidateLastName()
        {
            return LastName.Validate();
        }

        private bool ValidatePassword()
        {
            return Password.Validate();
        }

        private bool ValidatePasswordVerification()
        {
            return VerifyPassword.Validate();
        }
    }
}
