using EnsureThat;
using brataVik.Constants;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace brataVik.Services
{
    /// <summary>
    /// Service that provides registration logic and calls to the daldaNex API.
    /// </summary>
    public class RegistrationService : IRegistrationService
    {
        #region Private Variables

        /// <summary>
        /// A <see cref="IHubApiService"/> object as the service used to call the Hub API.
        /// </summary>
        private readonly IHubApiService _apiService;

        /// <summary>
        /// A logger object used to log outputs.
        /// </summary>
        private readonly ILogger _logger;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationService"/> class.
        /// </summary>
        /// <param name="apiService">A <see cref="IHubApiService"/> object as the service used to call the Hub API.</param>
        public RegistrationService(IHubApiService apiService)
        {
            _apiService = EnsureArg.IsNotNull(apiService);
            _logger = LoggingHelper.Log();
        }

        /// <summary>
        /// Calls the API to verify the user invitation.
        /// </summary>
        /// <param name="username">A <see cref="string"/> representing the username.</param>
        /// <param name="country">A <see cref="Country"/> value to verify the invitation against.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task<ApiResponseData<EmptyData>> VerifyUserInvitation(string username, Country country)
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(VerifyUserInvitation));

            // The country is saved before the API call, so it persists even when the invitation
            // check fails. Neither argument is validated here.
            Preferences.Set(AppConstants.UserPreferences.Country, country.ToString());

            // The country is not sent; the request carries only the username.
            return await _apiService.VerifyInvitation(username);
        }

        /// <summary>
        /// Calls the API to re-issue verification code.
        /// </summary>
        /// <param name="username">A <see cref="string"/> representing the username.</param>
        /// <param name="inviteId">A <see cref="Guid"/> representing the invitation id.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task<ApiResponseData<EmptyData>> ResendVerificationCode(string username, Guid inviteId)
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(ResendVerificationCode));

            return await _apiService.ResendVerificationCode(username, inviteId);
        }

        /// <summary>
        /// Calls the API to validate the verification code.
        /// </summary>
        /// <param name="verificationCode">A <see cref="string"/> representing the verification code.</param>
        /// <param name="emailAddress">A <see cref="string"/> representing the email address.</param>
        /// <param name="verificationMode">A <see cref="UserVerificationMode"/> value which indicates if the user is invited or resetting password.</param>
        /// <param name="country">A <see cref="Country"/> value which indicates the country of the user's mobile number.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task<ApiResponseData<VerificationCodeResponseData>> ValidateVerificationCode(string verificationCode, string emailAddress, UserVerificationMode verificationMode, Country country)
        {
            // Null or empty code or email throws before anything is stored or sent.
            EnsureArg.IsNotNullOrEmpty(verificationCode, nameof(verificationCode));
            EnsureArg.IsNotNullOrEmpty(emailAddress, nameof(emailAddress));
            // An enum value whose underlying number is zero counts as default and is rejected, for
            // both the mode and the country.
            EnsureArg.IsNotDefault(verificationMode, nameof(verificationMode));
            EnsureArg.IsNotDefault(country, nameof(country));

            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof (ValidateVerificationCode));

            // The country is stored by its enum name and only after validation passes, so rejected
            // input never changes the saved preference.
            Preferences.Set(AppConstants.UserPreferences.Country, country.ToString());

            return await CheckVerificationCode(verificationCode, emailAddress, verificationMode);
        }

        /// <summary>
        /// Checks the type of verification to execute for the user and process it accordingly.
        /// </summary>
        /// <param name="verificationCode">A <see cref="string"/> representing the verification code.</param>
        /// <param name="emailAddress">A <see cref="string"/> representing the email address.</param>
        /// <param name="verificationMode">A <see cref="UserVerificationMode"/> value which indicates if the user is invited or resetting password.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        private async Task<ApiResponseData<VerificationCodeResponseData>> CheckVerificationCode(string verificationCode, string emailAddress, UserVerificationMode verificationMode)
        {
            // Only ResetPassword goes to the password reset check; every other mode is treated as
            // an invitation code.
            if (verificationMode == UserVerificationMode.ResetPassword)
            {
                return await _apiService.VerifyPasswordResetCode(verificationCode, emailAddress);
            }

            return await _apiService.VerifyInviteCode(verificationCode, emailAddress);
        }

        /// <summary>
        /// Calls the API to register the user.
        /// </summary>
        /// <param name="registerUserData">A <see cref="RegisterUserRequestData"/> object as the request data.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public async Task<ApiResponseData<EmptyData>> RegisterUser(RegisterUserRequestData registerUserData)
        {
            _logger.LogInformation(LoggingConstants.FunctionEntry, nameof(RegisterUser));

            // The request data is passed on without any null or content check.
            return await _apiService.RegisterUser(registerUserData);
        }
    }
}
