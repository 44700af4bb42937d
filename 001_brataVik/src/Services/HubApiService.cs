/*
 * Wraps the app's hub calls for login, registration, invitations, password reset, user and case
 * search, chat rooms, messages, chat commands and push-notification registration. Each public
 * method checks its arguments with EnsureThat guards, copies them into a request DTO and awaits
 * one call on the shared HubClient with an endpoint constant from HubConstants.Api. Login,
 * registration, invitation and password-reset calls go through SendRequestAsync, push registration
 * goes through SendNonTargetedRequestAsync, and the rest go through SendTargetedRequestAsync. Some
 * of those pass an explicit target identifier when the caller supplies one. The only state is the
 * injected client, so methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using brataVik.Constants;
using brataVik.DTO.Hub;
using brataVik.DTO.Hub.Request;
using brataVik.DTO.Hub.Response;
using brataVik.Services.Interfaces;
using EnsureThat;
using System.Threading.Tasks;
using System.Linq;

namespace brataVik.Services
{
    public class HubApiService : IHubApiService
    {
        /// <summary>
        /// The one dependency every method sends through; set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly HubClient _hubClient;

        public HubApiService(HubClient hubClient)
        {
            // EnsureArg.IsNotNull throws ArgumentNullException for a null client and otherwise
            // returns it, so the field is never null after construction.
            _hubClient = EnsureArg.IsNotNull(hubClient, nameof(hubClient));
        }

        /// <summary>
        /// Authenticates an brataVik User
        /// </summary>
        /// <param name="userName">The user's username</param>
        /// <param name="password">The user's password</param>
        /// <returns>Authentication Response Data</returns>
        public async Task<ApiResponseData<AuthenticationResponseData>> AuthenticateUser(string userName, string password)
        {
            // Both guards reject null or empty strings before any request is built, so no call
            // reaches the hub with a blank credential.
            EnsureArg.IsNotNullOrEmpty(userName, nameof(userName));
            EnsureArg.IsNotNullOrEmpty(password, nameof(password));

            var authenticationRequest = new AuthenticationRequestData
            {
                UserName = userName,
                Password = password
            };

            // The response wrapper comes straight from the client; errors thrown by the client
            // propagate to the caller unchanged.
            return await _hubClient.SendRequestAsync<AuthenticationRequestData, AuthenticationResponseData>(HubConstants.Api.LoginRegistration.Login, authenticationRequest);
        }

        /// <summary>
        /// Verification to see if the email account invited for invites email and no pending invites
        /// </summary>
        /// <param name="emailAddress">Email address of user</param>
        /// <returns></returns>
        public async Task<ApiResponseData<EmptyData>> VerifyInvitation(string emailAddress)
        {            
            // Only null and empty are rejected here; a whitespace-only address still passes this
            // guard.
            EnsureArg.IsNotNullOrEmpty(emailAddress,nameof(emailAddress));

            var verifyInvitationRequest = new VerifyInvitationRequestData
            {
               EmailAddress = emailAddress,
            };

            return await _hubClient.SendRequestAsync<VerifyInvitationRequestData, EmptyData>(HubConstants.Api.LoginRegistration.InvitationCheck, verifyInvitationRequest);
        }

        /// <summary>
        /// Validates the 4 digit invite code that was sent to the users email account
        /// </summary>
        /// <param name="verificationCode">4 Digit Invite Code that was sent to the users email acount</param>
        /// <param name="emailAddress">Email address of the user</param>
        /// <returns></returns>
        public async Task<ApiResponseData<VerificationCodeResponseData>> VerifyInviteCode(string verificationCode, string emailAddress)
        {
            // These guards reject empty or whitespace-only strings, which is stricter than the
            // IsNotNullOrEmpty check used at login.
            EnsureArg.IsNotEmptyOrWhiteSpace(verificationCode, nameof(verificationCode));
            EnsureArg.IsNotEmptyOrWhiteSpace(emailAddress, nameof(emailAddress));

            var verificationCodeRequest = new VerificationCodeRequestData
            {
                Code = verificationCode,
                EmailAddress = emailAddress,
            };

            return await _hubClient.SendRequestAsync<VerificationCodeRequestData, VerificationCodeResponseData>(HubConstants.Api.LoginRegistration.VerifyInviteCode, verificationCodeRequest);
        }

        /// <summary>
        /// Resends the invite code to the users email account
        /// </summary>
        /// <param name="emailAddress">Email address of the user</param>
        /// <param name="inviteId">The id of the invite</param>
        /// <returns></returns>
        public async Task<ApiResponseData<EmptyData>> ResendVerificationCode(string emailAddress, Guid inviteId)
        {
            EnsureArg.IsNotEmptyOrWhiteSpace(emailAddress, nameof(emailAddress));
            // IsNotDefault rejects Guid.Empty, the default Guid value, so an invite id must have
            // come from an earlier response.
            EnsureArg.IsNotDefault(inviteId, nameof(inviteId));

            var verificationCodeRequest = new ResendVerificationCodeRequestData
            {
                EmailAddress = emailAddress,
                InviteId = inviteId
            };

            return await _hubClient.SendRequestAsync<ResendVerificationCodeRequestData, EmptyData>(HubConstants.Api.LoginRegistration.ResendVerificationCode, verificationCodeRequest);
        }

        public async Task<ApiResponseData<GetUsersResponseData>> GetUsers(IEnumerable<Guid> userIds, string targetIdentifier = null)
        {
            // A null collection throws here, but an empty one is allowed and produces a request
            // with no ids.
            EnsureArg.IsNotNull(userIds, nameof(userIds));
            
            var getUsersRequest = new GetUsersRequestData();

            // The sequence is enumerated once, in order, and every id is added, duplicates
            // included.
            foreach (var userId in userIds)
            {
                getUsersRequest.UserIds.Add(userId);
            }

            // A null or empty targetIdentifier picks the two-argument overload; any other value,
            // even whitespace, is passed as the third argument.
            return string.IsNullOrEmpty(targetIdentifier) ? await _hubClient.SendTargetedRequestAsync<GetUsersRequestData, GetUsersResponseData>(HubConstants.Api.GetUsers, getUsersRequest) : await _hubClient.SendTargetedRequestAsync<GetUsersRequestData, GetUsersResponseData>(HubConstants.Api.GetUsers, getUsersRequest, targetIdentifier);
        }

        public async Task<ApiResponseData<ChatRoomsResponseData>> CreateChatRoom(CreateChatRoomRequestData createChatRoomRequestData)
        {
            // The caller builds the whole request DTO; only its reference is checked, not its
            // contents.
            EnsureArg.IsNotNull(createChatRoomRequestData, nameof(createChatRoomRequestData));
            return await _hubClient.SendTargetedRequestAsync<CreateChatRoomRequestData, ChatRoomsResponseData>(HubConstants.Api.ChatRooms.CreateChatRoom, createChatRoomRequestData);
        }

        public async Task<ApiResponseData<DaldanexCaseSearchResponseData>> GetMatchingCases(string searchQuery)
        {
            // Minimum query length
            if (string.IsNullOrEmpty(searchQuery) || searchQuery.Length < AppConstants.MinSearchQueryLength)
            {
                // A short or null query returns null instead of a response object and sends
                // nothing, so callers must test the result for null. For example, if the minimum
                // length were 3, "ab" would return null and "abc" would be sent.
                return null;
            }

            var searchRequestData = new SearchRequestData
            {
                SearchQuery = searchQuery
            };

            // The query is sent as given, without trimming, so leading or trailing spaces count
            // toward the length check above.
            return await _hubClient.SendTargetedRequestAsync<SearchRequestData, DaldanexCaseSearchResponseData>(HubConstants.Api.Search.CaseSearch, searchRequestData);
        }

        public async Task<ApiResponseData<UserSearchResponseData>> GetMatchingContacts(string searchQuery)
        {
            // Minimum query length
            if (string.IsNullOrEmpty(searchQuery) || searchQuery.Length < AppConstants.MinSearchQueryLength)
            {
                // Same early exit as the case search: null result, no request, when the query is
                // null, empty or below AppConstants.MinSearchQueryLength.
                return null;
            }

            var searchRequestData = new SearchRequestData
            {
                SearchQuery = searchQuery
            };

            // Reuses SearchRequestData; only the endpoint and the response type differ from the
            // case search.
            return await _hubClient.SendTargetedRequestAsync<SearchRequestData, UserSearchResponseData>(HubConstants.Api.Search.ContactSearch, searchRequestData);
        }

        public async Task<ApiResponseData<ChatRoomsResponseData>> GetAllChatRooms(string targetIdentifier)
        {
            // The request carries no fields of its own; what to fetch is decided by the endpoint
            // and, when given, the target identifier.
            var targetedRequestData = new TargetedRequestData();
            // There is no guard on targetIdentifier; null or empty selects the overload without a
            // target, anything else is passed through.
            return string.IsNullOrEmpty(targetIdentifier) ? await _hubClient.SendTargetedRequestAsync<TargetedRequestData, ChatRoomsResponseData>(HubConstants.Api.ChatRooms.GetAllChatRooms, targetedRequestData) : await _hubClient.SendTargetedRequestAsync<TargetedRequestData, ChatRoomsResponseData>(HubConstants.Api.ChatRooms.GetAllChatRooms, targetedRequestData, targetIdentifier);
        }

        public async Task<ApiResponseData<EmptyData>> RegisterUser(RegisterUserRequestData registerUser)
        {
            EnsureArg.IsNotNull(registerUser, nameof(registerUser));
            // Registration goes through SendRequestAsync like login, not through the targeted path
            // used for chat calls.
            return await _hubClient.SendRequestAsync<RegisterUserRequestData, EmptyData>(HubConstants.Api.LoginRegistration.RegisterUser, registerUser);
        }

        public async Task<ApiResponseData<EmptyData>> RequestPasswordReset(string emailAddress)
        {
            // The address is only checked for empty or whitespace; no format check happens before
            // sending.
            EnsureArg.IsNotEmptyOrWhiteSpace(emailAddress, nameof(emailAddress));

            var forgotPasswordRequest = new ForgotPasswordRequestData
            {
               EmailAddress = emailAddress
            };

            return await _hubClient.SendRequestAsync<ForgotPasswordRequestData, EmptyData>(HubConstants.Api.LoginRegistration.ForgotPassword, forgotPasswordRequest);
        }

        public async Task<ApiResponseData<VerificationCodeResponseData>> VerifyPasswordResetCode(string verificationCode, string emailAddress)
        {
            // Only the code is guarded; emailAddress is copied into the request as given.
            EnsureArg.IsNotEmptyOrWhiteSpace(verificationCode, nameof(verificationCode));

            var verificationCodeRequest = new VerifyPasswordCodeRequestData
            {
                VerificationCode = verificationCode,
                EmailAddress = emailAddress
            };

            return await _hubClient.SendRequestAsync<VerifyPasswordCodeRequestData, VerificationCodeResponseData>(HubConstants.Api.LoginRegistration.ResetPasswordVerifyCode, verificationCodeRequest);
        }

        public async Task<ApiResponseData<EmptyData>> ResetPasswordNewPassword(string username, string verificationCode, string password, string verifyPassword)
        {
            // All four strings must be non-empty and non-whitespace before the request is built.
            EnsureArg.IsNotEmptyOrWhiteSpace(username, nameof(username));
            EnsureArg.IsNotEmptyOrWhiteSpace(verificationCode, nameof(verificationCode));
            EnsureArg.IsNotEmptyOrWhiteSpace(password, nameof(password));
            EnsureArg.IsNotEmptyOrWhiteSpace(verifyPassword, nameof(verifyPassword));

            // The username parameter fills the EmailAddress field, so callers pass the email they
            // used for the reset here.
            var resetPasswordRequest = new ResetPasswordNewPasswordRequestData
            {
                EmailAddress = username,
                VerificationCode = verificationCode,
                Password = password,
                VerifyPassword = verifyPassword
            };

            return await _hubClient.SendRequestAsync<ResetPasswordNewPasswordRequestData, EmptyData>(HubConstants.Api.LoginRegistration.ResetPassword, resetPasswordRequest);
        }

        public async Task<ApiResponseData<EmptyData>> ValidateEmailDomain(string emailAddress)
        {
            // Only null is rejected; an empty string still reaches the endpoint as a one-element
            // array.
            EnsureArg.IsNotNull(emailAddress, nameof(emailAddress));

            // The single address is wrapped in a new one-element array.
            var validateEmailRequestData = new ValidateEmailRequestData { EmailAddresses = new string[] { emailAddress } };

            return await _hubClient.SendTargetedRequestAsync<ValidateEmailRequestData, EmptyData>(HubConstants.Api.ChatRooms.ValidateEmailDomain, validateEmailRequestData);
        }
        /// <summary>
        /// Gets the messages in a chat room, new messages are retrieved if the optional latestMessageId parameter is provided.
        /// </summary>
        /// <param name="roomId">The id of the chat room.</param>
        /// <param name="latestMessageId">The latest message id, pass this to get any new messages. If it is not provided, all
        /// messages are returned.</param>
        /// <param name="targetIdentifier">If this is not null the response comes from this specific member. This should be
        /// only used for a new chat room since it will take sometime for all members to become synced.</param>
        /// <returns></returns>
        public async Task<ApiResponseData<MessagesResponseData>> GetMessages(Guid roomId, Guid? latestMessageId, string targetIdentifier)
        {
            // IsNotEmpty on a Guid rejects Guid.Empty.
            EnsureArg.IsNotEmpty(roomId, nameof(roomId));

            var getMessagesRequest = new GetMessagesRequestData
            {
                ChatRoomId = roomId,
                LatestMessageId = latestMessageId
            };

            // When a target identifier is given it goes to the three-argument overload; null or
            // empty uses the default targeting, as in GetUsers.
            return string.IsNullOrEmpty(targetIdentifier) ? await _hubClient.SendTargetedRequestAsync<GetMessagesRequestData, MessagesResponseData>(HubConstants.Api.ChatRooms.GetMessages, getMessagesRequest) : await _hubClient.SendTargetedRequestAsync<GetMessagesRequestData, MessagesResponseData>(HubConstants.Api.ChatRooms.GetMessages, getMessagesRequest, targetIdentifier);
        }

        /// <summary>
        /// Adds a new messages to a chat room.
        /// </summary>
        /// <param name="roomId">The id of the chat room.</param>
        /// <param name="latestMessageId">The latest message id, pass this to make sure that you only
        /// get new messages. If it is not provided, all messages are returned.</param>
        /// <param name="message">The current message typed by the user.</param>
        /// <returns></returns>
        public async Task<ApiResponseData<MessagesResponseData>> AddMessage(Guid roomId, Guid? latestMessageId, string message)
        {
            // Both the room id and the message text are required; a whitespace-only message is
            // still accepted by IsNotNullOrEmpty.
            EnsureArg.IsNotEmpty(roomId, nameof(roomId));
            EnsureArg.IsNotNullOrEmpty(message, nameof(message));

            // LatestMessageId travels with the new message so the reply can carry the room's newer
            // messages, as in GetMessages.
            var addMessageRequest = new AddMessageRequestData
            {
                ChatRoomId = roomId,
                LatestMessageId = latestMessageId,
                Message = message
            };

            // No target identifier overload is used here, unlike GetMessages.
            return await _hubClient.SendTargetedRequestAsync<AddMessageRequestData, MessagesResponseData>(HubConstants.Api.ChatRooms.AddMessage, addMessageRequest);
        }

        public async Task<ApiResponseData<ChatCommandsResponseData>> GetChatCommands()
        {
            // An empty targeted request; the command list depends only on the endpoint.
            var request = new TargetedRequestData();
            return await _hubClient.SendTargetedRequestAsync<TargetedRequestData, ChatCommandsResponseData>(HubConstants.Api.ChatRooms.GetDaldanexCommands, request);
        }

        public async Task<ApiResponseData<MessagesResponseData>> SendChatCommand(Guid roomId, Guid? latestMessageId, Guid commandId)
        {
            // IsNotDefault on a Guid rejects Guid.Empty, the same rule as IsNotEmpty elsewhere in
            // this class.
            EnsureArg.IsNotDefault(roomId, nameof(roomId));
            EnsureArg.IsNotDefault(commandId, nameof(commandId));
            // The command id is sent with the room and the latest seen message id, and the
            // response type is the same as for AddMessage.
            var sendChatCommandRequest = new SendChatCommandRequestData
            {
                ChatRoomId = roomId,
                LatestMessageId = latestMessageId,
                CommandId = commandId
            };

            return await _hubClient.SendTargetedRequestAsync<SendChatCommandRequestData, MessagesResponseData>(HubConstants.Api.ChatRooms.SendDaldanexCommand, sendChatCommandRequest);
        }

        public async Task<ApiResponseData<EmptyData>> UpdateChatRoomTitle(Guid chatRoomId, string title)
        {
            // Ensure.That(...).IsNot(Guid.Empty) is the fluent form of the same empty-Guid check
            // used by the EnsureArg calls.
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNot(Guid.Empty);
            // A null or empty title throws; whitespace-only titles pass.
            EnsureArg.IsNotNullOrEmpty(title, nameof(title));

            var request = new UpdateChatRoomTitleRequestData
            {
                ChatRoomId = chatRoomId,
                Title = title
            };

            return await _hubClient.SendTargetedRequestAsync<UpdateChatRoomTitleRequestData, EmptyData>(HubConstants.Api.ChatRooms.UpdateChatRoomTitle, request);
        }

        public async Task<ApiResponseData<EmptyData>> AddRegisteredMember(Guid chatRoomId, Guid userId)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNot(Guid.Empty);
            // Both ids must be non-empty Guids.
            Ensure.That(userId, nameof(userId)).IsNot(Guid.Empty);

            var request = new AddChatMemberRequestData
            {
                ChatRoomId = chatRoomId,
                UserId = userId
            };

            return await _hubClient.SendTargetedRequestAsync<AddChatMemberRequestData, EmptyData>(HubConstants.Api.ChatRooms.AddRegisteredChatMember, request);
        }

        public async Task<ApiResponseData<EmptyData>> AddNonRegisteredMember(Guid chatRoomId, string emailAddress)
        {
            // Only the room id is checked; emailAddress is placed in the request as given, null
            // included.
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNot(Guid.Empty);

            var request = new AddNonRegisteredChatMemberRequestData
            {
                ChatRoomId = chatRoomId,
                EmailAddress = emailAddress
            };

            return await _hubClient.SendTargetedRequestAsync<AddNonRegisteredChatMemberRequestData, EmptyData>(HubConstants.Api.ChatRooms.AddNonRegisteredChatMember, request);
        }

        public async Task<ApiResponseData<EmptyData>> DeleteMember(Guid chatRoomId, Guid? userId, string inviteeEmail)
        {
            Ensure.That(chatRoomId, nameof(chatRoomId)).IsNot(Guid.Empty);

            // A missing userId yields a null array, not an empty one, so the UserIds field is left
            // null in the request.
            var userIds = userId.HasValue ? new[] { userId.Value } : null;
            // Likewise a null inviteeEmail yields a null NonUserEmails array; an empty string
            // still becomes a one-element array.
            var nonUserEmails = inviteeEmail != null ? new[] { inviteeEmail } : null;

            // Both lists may be set at once, removing one user and one invitee in a single call,
            // or both may be null.
            var request = new DeleteChatMemberRequestData
            {
                ChatRoomId = chatRoomId,
                UserIds = userIds,
                NonUserEmails = nonUserEmails
            };

            return await _hubClient.SendTargetedRequestAsync<DeleteChatMemberRequestData, EmptyData>(HubConstants.Api.ChatRooms.DeleteMember, request);
        }

        public async Task<ApiResponseData<EmptyData>> RegisterPushNotifications(RegisterPushNotificationRequestData registrationData)
        {
            EnsureArg.IsNotNull(registrationData, nameof(registrationData));

            // Push registration uses SendNonTargetedRequestAsync, the only calls in this class
            // that do.
            return await _hubClient.SendNonTargetedRequestAsync<RegisterPushNotificationRequestData, EmptyData>(HubConstants.Api.PushNotifications.RegisterDevice, registrationData);
        }

        public async Task<ApiResponseData<EmptyData>> UnregisterPushNotifications(RegisterPushNotificationRequestData registrationData)
        {
            EnsureArg.IsNotNull(registrationData, nameof(registrationData));

            // Unregistering reuses RegisterPushNotificationRequestData; only the endpoint differs
            // from registration.
            return await _hubClient.SendNonTargetedRequestAsync<RegisterPushNotificationRequestData, EmptyData>(HubConstants.Api.PushNotifications.UnregisterDevice, registrationData);
        }

        /// <summary>
        /// Retrieve the current user's unread chat room message count.
        /// </summary>
        /// <param name="targetIdentifier"></param>
        /// <returns></returns>
        public async Task<ApiResponseData<UnreadMessageCountResponseData>> GetUnreadMessageCount(string targetIdentifier)
        {
            // Unlike GetAllChatRooms and GetMessages, the target identifier here is required; null
            // or empty throws before any request is built.
            EnsureArg.IsNotNullOrEmpty(targetIdentifier, nameof(targetIdentifier));

            var request = new TargetedRequestData();

            // Always calls the three-argument overload, so the count is requested with the given
            // target identifier.
            return await _hubClient.SendTargetedRequestAsync<TargetedRequestData, UnreadMessageCountResponseData>(HubConstants.Api.ChatRooms.GetUnreadMessageCount, request, targetIdentifier);
        }
    }
}
