/*
 * Declares the hub client. Each call is asynchronous and returns ApiResponseData around a response
 * type, with EmptyData where the call returns no payload. The calls cover invitation and
 * registration, sign-in and password reset, users and contact search, case search, chat rooms and
 * their members, messages and chat commands, push registration, and unread counts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The hub's API, one method per endpoint.
    /// </summary>
    public interface IHubApiService
    {
        Task<ApiResponseData<AuthenticationResponseData>> AuthenticateUser(string userName, string password);

        Task<ApiResponseData<EmptyData>> VerifyInvitation(string emailAddress);

        /// <summary>
        /// Verification-code checks, here and in VerifyPasswordResetCode, both return
        /// VerificationCodeResponseData.
        /// </summary>
        Task<ApiResponseData<VerificationCodeResponseData>> VerifyInviteCode(string verificationCode, string emailAddress);

        Task<ApiResponseData<EmptyData>> ResendVerificationCode(string emailAddress, Guid inviteId);

        /// <summary>
        /// targetIdentifier may be left out and is then null, as in
        /// IChatMessageHubService.GetChatMessagesAsync.
        /// </summary>
        Task<ApiResponseData<GetUsersResponseData>> GetUsers(IEnumerable<Guid> userIds, string targetIdentifier = null);

        Task<ApiResponseData<ChatRoomsResponseData>> CreateChatRoom(CreateChatRoomRequestData createChatRoomRequestData);

        Task<ApiResponseData<DaldanexCaseSearchResponseData>> GetMatchingCases(string searchQuery);

        Task<ApiResponseData<UserSearchResponseData>> GetMatchingContacts(string searchQuery);

        Task<ApiResponseData<ChatRoomsResponseData>> GetAllChatRooms(string targetIdentifier);

        Task<ApiResponseData<EmptyData>> RegisterUser(RegisterUserRequestData registerUser);

        Task<ApiResponseData<EmptyData>> RequestPasswordReset(string emailAddress);

        Task<ApiResponseData<VerificationCodeResponseData>> VerifyPasswordResetCode(string verificationCode, string emailAddress);

        Task<ApiResponseData<EmptyData>> ResetPasswordNewPassword(string username, string verificationCode, string password, string verifyPassword);

        Task<ApiResponseData<EmptyData>> ValidateEmailDomain(string emailAddress);

        /// <summary>
        /// latestMessageId is nullable in GetMessages, AddMessage and SendChatCommand alike.
        /// </summary>
        Task<ApiResponseData<MessagesResponseData>> GetMessages(Guid roomId, Guid? latestMessageId, string targetIdentifier);

        Task<ApiResponseData<MessagesResponseData>> AddMessage(Guid roomId, Guid? latestMessageId, string message);

        Task<ApiResponseData<ChatCommandsResponseData>> GetChatCommands();

        /// <summary>
        /// A command is sent by its id rather than by its text.
        /// </summary>
        Task<ApiResponseData<MessagesResponseData>> SendChatCommand(Guid roomId, Guid? latestMessageId, Guid commandId);

        Task<ApiResponseData<EmptyData>> UpdateChatRoomTitle(Guid chatRoomId, string title);

        Task<ApiResponseData<EmptyData>> AddRegisteredMember(Guid chatRoomId, Guid userId);

        /// <summary>
        /// Members are added either by user id or by e-mail address, in two separate calls.
        /// </summary>
        Task<ApiResponseData<EmptyData>> AddNonRegisteredMember(Guid chatRoomId, string emailAddress);

        /// <summary>
        /// Both the user id and the invitee e-mail may be absent, which matches the two ways of
        /// adding a member.
        /// </summary>
        Task<ApiResponseData<EmptyData>> DeleteMember(Guid chatRoomId, Guid? userId, string inviteeEmail);

        Task<ApiResponseData<EmptyData>> RegisterPushNotifications(RegisterPushNotificationRequestData registrationData);

        /// <summary>
        /// Unregistering takes the same request type as registering.
        /// </summary>
        Task<ApiResponseData<EmptyData>> UnregisterPushNotifications(RegisterPushNotificationRequestData registrationData);

        Task<ApiResponseData<UnreadMessageCountResponseData>> GetUnreadMessageCount(string targetIdentifier);
    }
}
