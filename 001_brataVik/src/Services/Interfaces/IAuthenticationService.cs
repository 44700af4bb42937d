/*
 * Declares sign-in and password-reset calls that return hub ApiResponseData. It also declares
 * reads of the signed-in user as a Contact or as an id alone, and a check of an id against that
 * user.
 */
using System;
using System.Threading.Tasks;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Sign-in, password reset and the signed-in user.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Needs the Country in addition to the credentials.
        /// </summary>
        Task<ApiResponseData<AuthenticationResponseData>> Authenticate(string username, string password, Country country);

        Task<Contact> GetLoggedInUser();

        Task<bool> IsLoggedInUser(Guid userId);

        Task<Guid> GetLoggedInUserId();

        Task<ApiResponseData<EmptyData>> RequestPasswordReset(string username, Country country);

        /// <summary>
        /// Completes a reset with the verification code and the new password entered twice.
        /// </summary>
        Task<ApiResponseData<EmptyData>> ResetPassword(string username, string verificationCode, string password, string verifyPassword);
    }
}
