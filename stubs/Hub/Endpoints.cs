// The hub stand-in: the app's hub API (paths of 001_brataVik/src/Constants/HubConstants.cs), doing the work on HubState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Hub
{
    /// <summary>Every field any request body carries (the app's DTO/Hub/Request classes, flattened).</summary>
    public class Req
    {
        public string Version { get; set; }
        public string BuildNumber { get; set; }
        public List<string> TargetIdentifiers { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string VerifyPassword { get; set; }
        public string EmailAddress { get; set; }
        public string Code { get; set; }
        public string VerificationCode { get; set; }
        public string InviteCode { get; set; }
        public Guid InviteId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DeviceToken { get; set; }
        public int DeviceType { get; set; }
        public List<Guid> UserIds { get; set; }
        public string SearchQuery { get; set; }
        public string Title { get; set; }
        public Guid? AssociatedReferralId { get; set; }
        public List<string> NonUserEmails { get; set; }
        public Guid ChatRoomId { get; set; }
        public Guid? LatestMessageId { get; set; }
        public string Message { get; set; }
        public Guid CommandId { get; set; }
        public Guid UserId { get; set; }
        public List<string> EmailAddresses { get; set; }
    }

    /// <summary>A business error: HTTP 200, Success false, Errors [Error], Data (never null).</summary>
    public record Fail(string Error, object Data = null);

    public record Call(HubState State, Req Body, User User, Host Host);

    public static class Endpoints
    {
        private enum Auth { Edge, User, Targeted }

        public static readonly JsonSerializerOptions Json = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = null,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static void Map(WebApplication app, HubState state)
        {
            void Post(string path, Auth auth, Func<Call, object> handler) =>
                app.MapPost("/v1/bratavik/" + path, async (HttpContext context) =>
                {
                    Req body;
                    try
                    {
                        body = await JsonSerializer.DeserializeAsync<Req>(context.Request.Body, Json) ?? new Req();
                    }
                    catch (JsonException)
                    {
                        return Reply(new Fail("Invalid request."), 400);
                    }
                    lock (state)
                    {
                        return Handle(state, auth, context.Request.Headers.Authorization.ToString(), body, handler);
                    }
                });

            Post("authenticate", Auth.Edge, Authenticate);
            Post("users/verifyinviteemail", Auth.Edge, VerifyInviteEmail);
            Post("users/verifyinvitecode", Auth.Edge, VerifyInviteCode);
            Post("users/resendinvitecode", Auth.Edge, ResendInviteCode);
            Post("users/registeruser", Auth.Edge, RegisterUser);
            Post("users/forgotpassword", Auth.Edge, ForgotPassword);
            Post("users/verifypasswordcode", Auth.Edge, c => CheckResetCode(c) ?? (object)new { Id = Guid.Empty });
            Post("users/resetpassword", Auth.Edge, ResetPassword);
            Post("notification/register", Auth.User, RegisterDevice);
            Post("notification/unregister", Auth.User, UnregisterDevice);
            Post("users/getusers", Auth.Targeted, c => new { Users = c.State.Users.Where(u => c.Body.UserIds?.Contains(u.UserId) == true).Select(UserData).ToList() });
            Post("users/search", Auth.Targeted, SearchUsers);
            Post("cases/search", Auth.Targeted, SearchCases);
            Post("chatroom/create", Auth.Targeted, CreateRoom);
            Post("chatroom/getall", Auth.Targeted, GetAll);
            Post("chatroom/getmessages", Auth.Targeted, GetMessages);
            Post("chatroom/addmessage", Auth.Targeted, AddMessage);
            Post("chatroom/getcommands", Auth.Targeted, c => new { Commands = c.State.Commands.Select(x => new { x.CommandId, x.Command, x.CommandDescription }).ToList() });
            Post("chatroom/executecommand", Auth.Targeted, ExecuteCommand);
            Post("chatroom/UpdateTitle", Auth.Targeted, UpdateTitle);
            Post("chatroom/AddRegisteredMember", Auth.Targeted, AddRegisteredMember);
            Post("chatroom/AddNonRegisteredMember", Auth.Targeted, AddNonRegisteredMember);
            Post("chatroom/DeleteMember", Auth.Targeted, DeleteMember);
            Post("chatroom/ValidateEmailDomain", Auth.Targeted, c => c.Body.EmailAddresses?.Select(e => CheckDomain(c.Host, e)).FirstOrDefault(f => f != null) ?? (object)new { });
            Post("chatroom/getunreadcount", Auth.Targeted, c => new { UnreadMessageCount = c.State.UnreadInHost(c.User, c.Host.TargetIdentifier) });
        }

        private static IResult Handle(HubState state, Auth auth, string authorization, Req body, Func<Call, object> handler)
        {
            var bearer = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization[7..].Trim() : null;
            User user = null;
            if (auth == Auth.Edge ? bearer != state.EdgeToken : (user = UserForToken(state, bearer)) == null)
            {
                return Reply(new Fail("Unauthorized."), 401);
            }
            if (Older(body.Version, state.MinimumVersion))
            {
                return Reply(new Fail("Incompatible Version", new { ForceUpdate = true }));
            }
            Host host = null;
            if (auth == Auth.Targeted)
            {
                // The app appends the host it means to the list, so the last one counts.
                host = state.FindHost(body.TargetIdentifiers?.LastOrDefault());
                if (host == null || !state.HasAccess(user, host))
                {
                    var name = host?.HostName ?? "this environment";
                    return Reply(new Fail($"Your access to {name} has been removed.", new { AccessDenied = true }));
                }
            }
            return Reply(handler(new Call(state, body, user, host)));
        }

        private static IResult Reply(object result, int status = 200) =>
            Results.Json(result is Fail fail
                ? new { Data = fail.Data ?? new { }, Success = false, Errors = new[] { fail.Error } }
                : new { Data = result, Success = true, Errors = Array.Empty<string>() }, Json, statusCode: status);

        private static User UserForToken(HubState state, string bearer)
        {
            if (bearer == null || !state.Tokens.TryGetValue(bearer, out var token) || token.ExpiresAt < DateTime.UtcNow)
            {
                return null;
            }
            return state.UserById(token.UserId);
        }

        /// <summary>Compares dotted versions part by part ("1" = "1.0"); a missing version is not older.</summary>
        private static bool Older(string version, string minimum)
        {
            if (string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(minimum))
            {
                return false;
            }
            var a = version.Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToArray();
            var b = minimum.Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToArray();
            for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                var x = i < a.Length ? a[i] : 0;
                var y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x < y;
                }
            }
            return false;
        }

        private static object UserData(User u) => new { u.UserId, u.FirstName, u.LastName, EmailAddress = u.Email, u.Title };

        private static string PasswordProblem(string password, string verifyPassword)
        {
            if (password != verifyPassword)
            {
                return "Passwords must match.";
            }
            return password == null || password.Length < 8 || !password.Any(char.IsDigit)
                ? "Password must be at least 8 characters and contain a number."
                : null;
        }

        private static Fail CheckDomain(Host host, string email)
        {
            var at = email?.LastIndexOf('@') ?? -1;
            if (at <= 0 || at == email.Length - 1)
            {
                return new Fail($"'{email}' is not a valid email address.");
            }
            var domain = email[(at + 1)..].Trim().ToLowerInvariant();
            return host.AllowedDomains.Any(d => HubState.Same(d, domain))
                ? null
                : new Fail($"Email domain '{domain}' is not permitted for this environment.");
        }

        // ---- log in, registration, password reset (EdgeToken) ----

        private static object Authenticate(Call c)
        {
            var user = c.State.FindUser(c.Body.UserName);
            if (user == null || user.PasswordHash != HubState.Hash(c.Body.Password))
            {
                return new Fail("Invalid username or password.");
            }
            var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24));
            c.State.Tokens[token] = new Token { UserId = user.UserId, ExpiresAt = DateTime.UtcNow + c.State.TokenLifetime };
            return new
            {
                user.UserId,
                TokenValue = token,
                EmailAddress = user.Email,
                user.FirstName,
                user.LastName,
                TargetHostClientAccesses = c.State.Hosts.Where(h => c.State.HasAccess(user, h)).Select(h => new
                {
                    h.TargetIdentifier,
                    LogoHash = "",
                    h.HostName,
                    h.ClientId,
                    h.HostId,
                    h.SiteType,
                    UnreadMessageCount = c.State.UnreadInHost(user, h.TargetIdentifier),
                }).ToList(),
            };
        }

        private static Invitation OpenInvitation(Call c) =>
            c.State.Invitations.FirstOrDefault(i => !i.Used && HubState.Same(i.Email, c.Body.EmailAddress));

        private static object VerifyInviteEmail(Call c)
        {
            if (c.State.FindUser(c.Body.EmailAddress) != null)
            {
                return new Fail("This email address is already registered.");
            }
            return OpenInvitation(c) == null ? new Fail("No pending invitation was found for this email address.") : new { };
        }

        private static object VerifyInviteCode(Call c)
        {
            var invitation = OpenInvitation(c);
            if (invitation == null)
            {
                return new Fail("No pending invitation was found for this email address.");
            }
            if (invitation.Code != c.Body.Code?.Trim())
            {
                return new Fail("Invalid verification code.");
            }
            // The app reads Data.Id from the expired reply too (to resend).
            var data = new { Id = invitation.InviteId };
            return invitation.ExpiresAt < DateTime.UtcNow ? new Fail("This verification code has expired.", data) : data;
        }

        private static object ResendInviteCode(Call c)
        {
            var invitation = OpenInvitation(c);
            if (invitation == null || invitation.InviteId != c.Body.InviteId)
            {
                return new Fail("No pending invitation was found for this email address.");
            }
            c.State.SendInvitationCode(invitation);
            return new { };
        }

        private static object RegisterUser(Call c)
        {
            var b = c.Body;
            var invitation = OpenInvitation(c);
            if (invitation == null || invitation.InviteId != b.InviteId)
            {
                return new Fail("No pending invitation was found for this email address.");
            }
            if (invitation.Code != b.InviteCode?.Trim())
            {
                return new Fail("Invalid verification code.");
            }
            if (invitation.ExpiresAt < DateTime.UtcNow)
            {
                return new Fail("This verification code has expired.");
            }
            if (c.State.FindUser(b.EmailAddress) != null)
            {
                return new Fail("This email address is already registered.");
            }
            if (string.IsNullOrWhiteSpace(b.FirstName) || string.IsNullOrWhiteSpace(b.LastName))
            {
                return new Fail("First and last name are required.");
            }
            if (PasswordProblem(b.Password, b.VerifyPassword) is { } problem)
            {
                return new Fail(problem);
            }
            var user = new User
            {
                UserId = Guid.NewGuid(),
                Email = invitation.Email,
                FirstName = b.FirstName.Trim(),
                LastName = b.LastName.Trim(),
                PasswordHash = HubState.Hash(b.Password),
            };
            c.State.Users.Add(user);
            invitation.Used = true;
            c.State.GrantAccess(user, invitation.TargetIdentifier);
            // Rooms this e-mail was invited into now have the user as a member.
            foreach (var room in c.State.Rooms.Where(r => r.Invitees.Any(e => HubState.Same(e, user.Email))))
            {
                room.Invitees.RemoveAll(e => HubState.Same(e, user.Email));
                room.Members.Add(user.UserId);
                c.State.GrantAccess(user, room.TargetIdentifier);
            }
            return new { };
        }

        private static object ForgotPassword(Call c)
        {
            // Always succeeds, so the reply does not tell whether the address is known.
            var user = c.State.FindUser(c.Body.EmailAddress);
            if (user != null)
            {
                c.State.ResetCodes.RemoveAll(r => r.Email == user.Email);
                var reset = new ResetCode { Email = user.Email, Code = HubState.NewCode(), ExpiresAt = DateTime.UtcNow.AddMinutes(c.State.CodeMinutes) };
                c.State.ResetCodes.Add(reset);
                c.State.Print($"reset code for {user.Email}: {reset.Code}");
            }
            return new { };
        }

        private static Fail CheckResetCode(Call c)
        {
            var reset = c.State.ResetCodes.FirstOrDefault(r => HubState.Same(r.Email, c.Body.EmailAddress));
            if (reset == null || reset.Code != c.Body.VerificationCode?.Trim())
            {
                return new Fail("Invalid verification code.");
            }
            return reset.ExpiresAt < DateTime.UtcNow ? new Fail("Verification Code Expired.") : null;
        }

        private static object ResetPassword(Call c)
        {
            if ((CheckResetCode(c) ?? (PasswordProblem(c.Body.Password, c.Body.VerifyPassword) is { } p ? new Fail(p) : null)) is { } fail)
            {
                return fail;
            }
            var user = c.State.FindUser(c.Body.EmailAddress);
            user.PasswordHash = HubState.Hash(c.Body.Password);
            c.State.ResetCodes.RemoveAll(r => r.Email == user.Email);
            foreach (var token in c.State.Tokens.Where(t => t.Value.UserId == user.UserId).ToList())
            {
                c.State.Tokens.Remove(token.Key);
            }
            return new { };
        }

        // ---- push registrations (user token) ----

        private static object RegisterDevice(Call c)
        {
            if (string.IsNullOrWhiteSpace(c.Body.DeviceToken))
            {
                return new Fail("Device token is required.");
            }
            // A device token belongs to the user who registered it last.
            c.State.Devices.RemoveAll(d => d.DeviceToken == c.Body.DeviceToken);
            c.State.Devices.Add(new Device { UserId = c.User.UserId, DeviceToken = c.Body.DeviceToken, DeviceType = c.Body.DeviceType });
            return new { };
        }

        private static object UnregisterDevice(Call c)
        {
            c.State.Devices.RemoveAll(d => d.UserId == c.User.UserId && d.DeviceToken == c.Body.DeviceToken);
            return new { };
        }

        // ---- searches ----

        private static bool Has(string text, string query) => text?.Contains(query, StringComparison.OrdinalIgnoreCase) == true;

        private static object SearchUsers(Call c)
        {
            var q = c.Body.SearchQuery?.Trim() ?? "";
            return new
            {
                MatchingUsers = c.State.Users
                    .Where(u => u.UserId != c.User.UserId && q.Length > 0 && (Has(u.FirstName, q) || Has(u.LastName, q) || Has(u.Name, q) || Has(u.Email, q)))
                    .Take(20).Select(UserData).ToList()
            };
        }

        private static object SearchCases(Call c)
        {
            var q = c.Body.SearchQuery?.Trim() ?? "";
            var matches = c.Host.Cases.Where(x => q.Length > 0 && (Has(x.CaseId, q) || Has(x.DonorId, q) || Has(x.UnosId, q) ||
                Has(x.DonorFirstName, q) || Has(x.DonorLastName, q) || Has(x.DonorFirstName + " " + x.DonorLastName, q)))
                .OrderBy(x => x.CaseId).ToList();
            return new { TotalMatches = matches.Count, MatchingCases = matches.Take(20).ToList() };
        }

        // ---- rooms ----

        private static object RoomData(Call c, Room r) => new
        {
            r.ChatRoomId,
            r.Title,
            CreatedByUserId = r.CreatedBy,
            r.CreatedOn,
            LatestMessageCreatedOn = r.Messages.LastOrDefault()?.CreatedOn,
            AssociatedCase = c.State.FindCase(r),
            RegisteredChatUsers = r.Members,
            NonRegisteredChatUsers = r.Invitees,
            UnreadMessageCount = c.State.Unread(c.User.UserId, r),
        };

        /// <summary>The room, when it is in the targeted host and the caller is a member.</summary>
        private static Room MyRoom(Call c) => c.State.Rooms.FirstOrDefault(r => r.ChatRoomId == c.Body.ChatRoomId &&
            HubState.Same(r.TargetIdentifier, c.Host.TargetIdentifier) && r.Members.Contains(c.User.UserId));

        private static readonly Fail InvalidRoom = new("Invalid chat room.");

        private static Fail CheckTitle(string title) =>
            string.IsNullOrWhiteSpace(title) ? new Fail("Chat Title is required.")
            : title.Length > 30 ? new Fail("Chat title must be 30 characters or less.") : null;

        private static object CreateRoom(Call c)
        {
            var b = c.Body;
            var userIds = (b.UserIds ?? new()).Where(id => id != c.User.UserId).Distinct().ToList();
            var emails = (b.NonUserEmails ?? new()).Select(e => e.Trim().ToLowerInvariant()).Distinct().ToList();
            if (CheckTitle(b.Title) is { } titleProblem)
            {
                return titleProblem;
            }
            if (userIds.Count + emails.Count == 0)
            {
                return new Fail("At least one contact must be added.");
            }
            if (userIds.Any(id => c.State.UserById(id) == null))
            {
                return new Fail("Unknown user.");
            }
            if (b.AssociatedReferralId.HasValue && c.Host.Cases.All(x => x.ReferralId != b.AssociatedReferralId))
            {
                return new Fail("Unknown case.");
            }
            foreach (var email in emails)
            {
                if (c.State.FindUser(email) != null)
                {
                    return new Fail("This person is already registered; add them as a contact.");
                }
                if (CheckDomain(c.Host, email) is { } domainProblem)
                {
                    return domainProblem;
                }
            }
            var room = new Room
            {
                ChatRoomId = Guid.NewGuid(),
                TargetIdentifier = c.Host.TargetIdentifier,
                Title = b.Title.Trim(),
                CreatedBy = c.User.UserId,
                CreatedOn = DateTime.UtcNow,
                ReferralId = b.AssociatedReferralId,
                Members = new List<Guid> { c.User.UserId }.Concat(userIds).ToList(),
                Invitees = emails,
            };
            c.State.Rooms.Add(room);
            foreach (var id in userIds)
            {
                c.State.GrantAccess(c.State.UserById(id), room.TargetIdentifier);
                c.State.Push(id, "NewChatRoom", room, $"{c.User.Name} added you to a chat.");
            }
            foreach (var email in emails)
            {
                c.State.Invite(email, room.TargetIdentifier);
            }
            return new { UnreadMessageCount = 0, TotalUnreadMessageCount = 0, ChatRooms = new[] { RoomData(c, room) } };
        }

        private static object GetAll(Call c)
        {
            return new
            {
                UnreadMessageCount = c.State.UnreadInHost(c.User, c.Host.TargetIdentifier),
                TotalUnreadMessageCount = c.User.Hosts.Sum(t => c.State.UnreadInHost(c.User, t)),
                ChatRooms = c.State.Rooms.Where(r => r.Members.Contains(c.User.UserId) && HubState.Same(r.TargetIdentifier, c.Host.TargetIdentifier)).Select(r => RoomData(c, r)).ToList(),
            };
        }

        /// <summary>The room's messages after LatestMessageId (all of them when it is null or unknown), oldest first.</summary>
        private static object MessagesAfter(Room room, Guid? latestMessageId)
        {
            var latest = room.Messages.FirstOrDefault(m => m.MessageId == latestMessageId);
            return new { Messages = room.Messages.Where(m => latest == null || m.Seq > latest.Seq).ToList() };
        }

        private static object GetMessages(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            c.State.MarkRead(c.User.UserId, room);
            return MessagesAfter(room, c.Body.LatestMessageId);
        }

        private static object AddMessage(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            if (string.IsNullOrWhiteSpace(c.Body.Message) || c.Body.Message.Length > 500)
            {
                return new Fail("Message must be between 1 and 500 characters.");
            }
            c.State.PostMessage(room, c.User.UserId, c.Body.Message);
            c.State.MarkRead(c.User.UserId, room);
            return MessagesAfter(room, c.Body.LatestMessageId);
        }

        private static object ExecuteCommand(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            var command = c.State.Commands.FirstOrDefault(x => x.CommandId == c.Body.CommandId);
            if (command == null)
            {
                return new Fail("Unknown command.");
            }
            if (c.State.FindCase(room) is not { } x)
            {
                return new Fail("This chat room has no associated case.");
            }
            var reply = command.Reply
                .Replace("{CaseId}", x.CaseId)
                .Replace("{DonorName}", x.DonorFirstName + " " + x.DonorLastName)
                .Replace("{DonorId}", x.DonorId)
                .Replace("{UnosId}", x.UnosId)
                .Replace("{Organization}", x.ReferringOrganizationName)
                .Replace("{Commands}", string.Join(", ", c.State.Commands.Select(k => "/" + k.Command)));
            // The app does not keep what was typed, so the command is echoed from the caller first.
            c.State.PostMessage(room, c.User.UserId, "/" + command.Command);
            c.State.PostMessage(room, null, reply);
            c.State.MarkRead(c.User.UserId, room);
            return MessagesAfter(room, c.Body.LatestMessageId);
        }

        private static object UpdateTitle(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            if (CheckTitle(c.Body.Title) is { } problem)
            {
                return problem;
            }
            room.Title = c.Body.Title.Trim();
            return new { };
        }

        private static object AddRegisteredMember(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            if (c.State.UserById(c.Body.UserId) is not { } user)
            {
                return new Fail("Unknown user.");
            }
            if (room.Members.Contains(user.UserId))
            {
                return new Fail("User is already a member of this chat room.");
            }
            room.Members.Add(user.UserId);
            c.State.LastRead[(user.UserId, room.ChatRoomId)] = 0;
            c.State.GrantAccess(user, room.TargetIdentifier);
            c.State.Push(user.UserId, "NewChatRoom", room, $"{c.User.Name} added you to a chat.");
            return new { };
        }

        private static object AddNonRegisteredMember(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            var email = c.Body.EmailAddress?.Trim().ToLowerInvariant();
            if (CheckDomain(c.Host, email) is { } problem)
            {
                return problem;
            }
            if (c.State.FindUser(email) != null)
            {
                return new Fail("This person is already registered; add them as a contact.");
            }
            if (room.Invitees.Any(e => HubState.Same(e, email)))
            {
                return new Fail("This email address has already been invited to this chat room.");
            }
            room.Invitees.Add(email);
            c.State.Invite(email, room.TargetIdentifier);
            return new { };
        }

        private static object DeleteMember(Call c)
        {
            if (MyRoom(c) is not { } room)
            {
                return InvalidRoom;
            }
            if (c.Body.UserIds?.Contains(room.CreatedBy) == true)
            {
                return new Fail("The chat room creator cannot be removed.");
            }
            room.Members.RemoveAll(id => c.Body.UserIds?.Contains(id) == true);
            room.Invitees.RemoveAll(e => c.Body.NonUserEmails?.Any(x => HubState.Same(x, e)) == true);
            return new { };
        }
    }
}
