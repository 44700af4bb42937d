/*
 * Declares the registration flow as hub responses: check the invitation, resend or validate the
 * verification code, then register the user.
 */
using System;
using System.Threading.Tasks;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.Enum;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Invitation check, verification codes and user registration.
    /// </summary>
    public interface IRegistrationService
    {
        Task<ApiResponseData<EmptyData>> VerifyUserInvitation(string username, Country country);

        /// <summary>
        /// A resend needs the inviteId as well as the username.
        /// </summary>
        Task<ApiResponseData<EmptyData>> ResendVerificationCode(string username, Guid inviteId);

        /// <summary>
        /// Returns VerificationCodeResponseData, the same type as the hub's VerifyInviteCode and
        /// VerifyPasswordResetCode.
        /// </summary>
        Task<ApiResponseData<VerificationCodeResponseData>> ValidateVerificationCode(string verificationCode, string emailAddress, UserVerificationMode verificationMode, Country country);

        Task<ApiResponseData<EmptyData>> RegisterUser(RegisterUserRequestData registerUserData);
    }
}
