/*
 * Holds the hub service's relative API paths, grouped by feature, plus fixed error texts. Every
 * endpoint is written as a complete literal starting with /v1/bratavik/ instead of being composed
 * from AppServiceBaseApiPath. Changing that constant therefore alters no endpoint, and a new
 * prefix means editing each literal.
 */
namespace brataVik.Constants
{
    public static class HubConstants
    {
        public static class Api
        {
            public const string AppServiceBaseApiPath = "/v1/bratavik/";
            public const string GetUsers = "/v1/bratavik/users/getusers";
            /// <summary>
            /// Unlike its neighbours, this is a client name, not a URL path.
            /// </summary>
            public const string HttpClientName = "hub";

            public static class ChatRooms
            {
                private const string ChatRoomBaseApiPath = "/v1/bratavik/chatroom/";
                public const string CreateChatRoom = "/v1/bratavik/chatroom/create";
                public const string GetAllChatRooms = "/v1/bratavik/chatroom/getall";
                public const string GetMessages = "/v1/bratavik/chatroom/getmessages";
                public const string AddMessage = "/v1/bratavik/chatroom/addmessage";
                /// <summary>
                /// Segment names differ from the constant names (GetDaldanexCommands maps to
                /// getcommands), so search by path, not by constant name.
                /// </summary>
                public const string GetDaldanexCommands = "/v1/bratavik/chatroom/getcommands";
                public const string SendDaldanexCommand = "/v1/bratavik/chatroom/executecommand";
                /// <summary>
                /// Casing differs between paths here, e.g. getall versus UpdateTitle; keep each
                /// exactly as written when editing, since nothing in these constants normalizes it.
                /// </summary>
                public const string UpdateChatRoomTitle = "/v1/bratavik/chatroom/UpdateTitle";
                public const string AddRegisteredChatMember = "/v1/bratavik/chatroom/AddRegisteredMember";
                public const string AddNonRegisteredChatMember = "/v1/bratavik/chatroom/AddNonRegisteredMember";
                public const string DeleteMember = "/v1/bratavik/chatroom/DeleteMember";
                public const string ValidateEmailDomain = "/v1/bratavik/chatroom/ValidateEmailDomain";
                public const string GetUnreadMessageCount = "/v1/bratavik/chatroom/getunreadcount";
            }

            public static class LoginRegistration
            {
                public const string Login = "/v1/bratavik/authenticate";
                public const string InvitationCheck = "/v1/bratavik/users/verifyinviteemail";
                public const string VerifyInviteCode = "/v1/bratavik/users/verifyinvitecode";
                public const string ResendVerificationCode = "/v1/bratavik/users/resendinvitecode";
                public const string RegisterUser = "/v1/bratavik/users/registeruser";
                public const string ForgotPassword = "/v1/bratavik/users/forgotpassword";
                public const string ResetPasswordVerifyCode = "/v1/bratavik/users/verifypasswordcode";
                public const string ResetPassword = "/v1/bratavik/users/resetpassword";
                /// <summary>
                /// Sits directly under /v1/bratavik/, as Login does, unlike the seven users/ paths
                /// in this group.
                /// </summary>
                public const string VersionCheck = "/v1/bratavik/getminimumversion";
            }

            public static class PushNotifications
            {
                private const string PushNotificationsBaseApiPath = "/v1/bratavik/notification/";
                /// <summary>
                /// Register and unregister differ only in the last segment under notification/.
                /// </summary>
                public const string RegisterDevice = "/v1/bratavik/notification/register";
                public const string UnregisterDevice = "/v1/bratavik/notification/unregister";
            }

            public static class Search
            {
                public const string ContactSearch = "/v1/bratavik/users/search";
                public const string CaseSearch = "/v1/bratavik/cases/search";
            }
        }

        /// <summary>
        /// Fixed message texts; the two expired-code messages differ in wording and casing, so each
        /// must be kept character for character wherever it is compared.
        /// </summary>
        public static class ApiErrors
        {
            public const string ITransplantUnreachable = "Unable to reach iTransplant instance.";
            public const string ITransplantIntegrationFailed = "iTransplant integration failed.";
            public const string InvalidChatRoom = "Invalid chat room.";
            public const string IncompatibleVersion = "Incompatible Version";
            public const string ExpiredRegistrationVerificationCode = "This verification code has expired.";
            public const string ExpiredResetPasswordVerificationCode = "Verification Code Expired.";
        }
    }
}
