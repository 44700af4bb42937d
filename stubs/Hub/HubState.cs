// The hub stand-in: everything the app's back-end knows, kept in memory and loaded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Hub
{
    public class Host
    {
        public string TargetIdentifier { get; set; }
        public Guid HostId { get; set; }
        public Guid ClientId { get; set; }
        public string HostName { get; set; }
        /// <summary>Sent by name: PSC, TC, OPO or Training.</summary>
        public string SiteType { get; set; }
        public List<string> AllowedDomains { get; set; } = new();
        public List<Case> Cases { get; set; } = new();
    }

    /// <summary>A donor case; serialised as the app's DaldanexCaseData.</summary>
    public class Case
    {
        public Guid ReferralId { get; set; }
        public string CaseId { get; set; }
        public string DonorId { get; set; }
        public string UnosId { get; set; }
        public string DonorFirstName { get; set; }
        public string DonorLastName { get; set; }
        public string ReferringOrganizationName { get; set; }
    }

    public class User
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        /// <summary>Read from the seed only; the state keeps the hash.</summary>
        public string Password { get; set; }
        public string PasswordHash { get; set; }
        /// <summary>TargetIdentifiers of the hosts this user may reach.</summary>
        public List<string> Hosts { get; set; } = new();
        public string Name => FirstName + " " + LastName;
    }

    public class Invitation
    {
        public Guid InviteId { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTime ExpiresAt { get; set; }
        public bool Used { get; set; }
        /// <summary>The host the invitation grants, if any (rooms invited into grant theirs at registration).</summary>
        public string TargetIdentifier { get; set; }
        /// <summary>Seed only.</summary>
        public int ExpiresInMinutes { get; set; }
    }

    public class ResetCode
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTime ExpiresAt { get; set; }
    }

    public class Token
    {
        public Guid UserId { get; set; }
        public DateTime ExpiresAt { get; set; }
    }

    public class ChatCommand
    {
        public Guid CommandId { get; set; }
        public string Command { get; set; }
        public string CommandDescription { get; set; }
        /// <summary>The bot's reply; {CaseId} {DonorName} {DonorId} {UnosId} {Organization} {Commands} are filled in.</summary>
        public string Reply { get; set; }
    }

    public class Room
    {
        public Guid ChatRoomId { get; set; }
        public string TargetIdentifier { get; set; }
        public string Title { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid? ReferralId { get; set; }
        public List<Guid> Members { get; set; } = new();
        public List<string> Invitees { get; set; } = new();
        public List<Message> Messages { get; set; } = new();
    }

    /// <summary>A message; UserId null is the bot (the app shows it as a system message).</summary>
    public class Message
    {
        public Guid ChatRoomId { get; set; }
        public Guid MessageId { get; set; }
        public string Content { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid? UserId { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public long Seq { get; set; }
    }

    public class Device
    {
        public Guid UserId { get; set; }
        public string DeviceToken { get; set; }
        public int DeviceType { get; set; }
    }

    /// <summary>
    /// The hub's whole state, one per app instance. Handlers run under lock (this); a test that reads
    /// the state while the hub runs should lock it too.
    /// </summary>
    public class HubState
    {
        public string EdgeToken { get; set; }
        public string MinimumVersion { get; set; }
        public int CodeMinutes { get; set; } = 60;
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(12);
        public List<Host> Hosts { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<Invitation> Invitations { get; set; } = new();
        public List<ChatCommand> Commands { get; set; } = new();
        public List<Room> Rooms { get; set; } = new();
        public List<ResetCode> ResetCodes { get; } = new();
        public Dictionary<string, Token> Tokens { get; } = new();
        public List<Device> Devices { get; } = new();
        /// <summary>The last message Seq each user has read in each room.</summary>
        public Dictionary<(Guid User, Guid Room), long> LastRead { get; } = new();
        /// <summary>Every line the hub printed (codes it would e-mail, pushes it would send).</summary>
        public List<string> Printed { get; } = new();
        public event Action<string> OnPrinted;
        private long _seq;

        private class SeedRoom
        {
            public Guid ChatRoomId { get; set; }
            public string TargetIdentifier { get; set; }
            public string Title { get; set; }
            public string CreatedBy { get; set; }
            public Guid? ReferralId { get; set; }
            public List<string> Members { get; set; } = new();
            public List<string> Invitees { get; set; } = new();
            public List<string> UnreadBy { get; set; } = new();
            public List<SeedMessage> Messages { get; set; } = new();
        }

        private class SeedMessage
        {
            public string From { get; set; }
            public string Text { get; set; }
            public int MinutesAgo { get; set; }
        }

        private class Seed : HubState
        {
            public new List<SeedRoom> Rooms { get; set; } = new();
        }

        public static HubState Load(string seedPath)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), options);
            var now = DateTime.UtcNow;
            var state = new HubState
            {
                EdgeToken = seed.EdgeToken,
                MinimumVersion = seed.MinimumVersion,
                CodeMinutes = seed.CodeMinutes,
                Hosts = seed.Hosts,
                Users = seed.Users,
                Commands = seed.Commands,
                Invitations = seed.Invitations,
            };
            foreach (var user in state.Users)
            {
                user.PasswordHash = Hash(user.Password);
                user.Password = null;
            }
            foreach (var invitation in state.Invitations)
            {
                invitation.InviteId = invitation.InviteId == Guid.Empty ? Guid.NewGuid() : invitation.InviteId;
                invitation.ExpiresAt = now.AddMinutes(invitation.ExpiresInMinutes);
                // The seeded invitations were "e-mailed" before the hub started.
                state.Print($"invitation code for {invitation.Email}: {invitation.Code}");
            }
            foreach (var seedRoom in seed.Rooms)
            {
                var room = new Room
                {
                    ChatRoomId = seedRoom.ChatRoomId,
                    TargetIdentifier = seedRoom.TargetIdentifier,
                    Title = seedRoom.Title,
                    CreatedBy = state.FindUser(seedRoom.CreatedBy).UserId,
                    ReferralId = seedRoom.ReferralId,
                    Members = seedRoom.Members.Select(e => state.FindUser(e).UserId).ToList(),
                    Invitees = seedRoom.Invitees,
                };
                state.Rooms.Add(room);
                foreach (var m in seedRoom.Messages)
                {
                    state.NewMessage(room, m.From == null ? null : state.FindUser(m.From).UserId, m.Text, now.AddMinutes(-m.MinutesAgo));
                }
                room.CreatedOn = room.Messages.Select(m => m.CreatedOn).DefaultIfEmpty(now).Min().AddMinutes(-1);
                foreach (var member in room.Members)
                {
                    var unread = seedRoom.UnreadBy.Any(e => Same(e, state.UserById(member).Email));
                    state.LastRead[(member, room.ChatRoomId)] = unread ? 0 : state._seq;
                }
            }
            return state;
        }

        /// <summary>Writes a line to the console and keeps it in Printed.</summary>
        public void Print(string line)
        {
            Console.WriteLine(line);
            Printed.Add(line);
            OnPrinted?.Invoke(line);
        }

        public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public static string Hash(string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? "")));

        public static string NewCode() => RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");

        public User FindUser(string email) => Users.FirstOrDefault(u => Same(u.Email, email));

        public User UserById(Guid id) => Users.FirstOrDefault(u => u.UserId == id);

        public Host FindHost(string targetIdentifier) => Hosts.FirstOrDefault(h => Same(h.TargetIdentifier, targetIdentifier));

        public bool HasAccess(User user, Host host) => user.Hosts.Any(t => Same(t, host.TargetIdentifier));

        public void GrantAccess(User user, string targetIdentifier)
        {
            if (targetIdentifier != null && !user.Hosts.Any(t => Same(t, targetIdentifier)))
            {
                user.Hosts.Add(targetIdentifier);
            }
        }

        public Case FindCase(Room room) =>
            FindHost(room.TargetIdentifier)?.Cases.FirstOrDefault(c => c.ReferralId == room.ReferralId);

        public int Unread(Guid userId, Room room)
        {
            LastRead.TryGetValue((userId, room.ChatRoomId), out var last);
            return room.Messages.Count(m => m.Seq > last && m.UserId != userId);
        }

        public int UnreadInHost(User user, string targetIdentifier) =>
            Rooms.Where(r => Same(r.TargetIdentifier, targetIdentifier) && r.Members.Contains(user.UserId)).Sum(r => Unread(user.UserId, r));

        public void MarkRead(Guid userId, Room room) =>
            LastRead[(userId, room.ChatRoomId)] = room.Messages.Select(m => m.Seq).DefaultIfEmpty(0).Max();

        /// <summary>
        /// Appends a message. Its id ends in a 12-digit counter, so ids grow in SqlGuid order, which
        /// is how the app tells which message is the latest.
        /// </summary>
        public Message NewMessage(Room room, Guid? userId, string content, DateTime createdOn)
        {
            _seq++;
            var message = new Message
            {
                ChatRoomId = room.ChatRoomId,
                MessageId = Guid.Parse(Guid.NewGuid().ToString("D")[..24] + _seq.ToString("x12")),
                Content = content,
                CreatedOn = createdOn,
                UserId = userId,
                Seq = _seq,
            };
            room.Messages.Add(message);
            return message;
        }

        /// <summary>
        /// Posts a message as a user (or as the bot when userId is null), marks it read for its
        /// author and pushes it to the other members; returns it.
        /// </summary>
        public Message PostMessage(Room room, Guid? userId, string content)
        {
            var message = NewMessage(room, userId, content, DateTime.UtcNow);
            if (userId.HasValue)
            {
                LastRead[(userId.Value, room.ChatRoomId)] = message.Seq;
            }
            var author = userId.HasValue ? UserById(userId.Value)?.Name : "iTransplant";
            foreach (var member in room.Members.Where(m => m != userId))
            {
                Push(member, "NewMessage", room, author + ": " + content);
            }
            return message;
        }

        /// <summary>
        /// What FCM would deliver to each of the user's devices, printed as the phone stand-in's
        /// `push` arguments: key=value, or key="value" when the value has spaces (the phone's
        /// command has no escape for a quote, so a " in a value is printed as ').
        /// </summary>
        public void Push(Guid userId, string action, Room room, string body)
        {
            foreach (var device in Devices.Where(d => d.UserId == userId))
            {
                Print($"push to {device.DeviceToken}: title={Quote(room.Title)} body={Quote(body)} action={action} " +
                      $"identifier={room.TargetIdentifier} chatroomid={room.ChatRoomId} unreadchatroom={Unread(userId, room)}");
            }
        }

        public static string Quote(string value)
        {
            value = (value ?? "").Replace('"', '\'').Replace('\r', ' ').Replace('\n', ' ');
            return value.Length > 0 && !value.Any(char.IsWhiteSpace) ? value : "\"" + value + "\"";
        }

        /// <summary>Creates or refreshes the e-mail's open invitation with a new code, and "e-mails" it.</summary>
        public Invitation Invite(string email, string targetIdentifier)
        {
            var invitation = Invitations.FirstOrDefault(i => !i.Used && Same(i.Email, email));
            if (invitation == null)
            {
                invitation = new Invitation { InviteId = Guid.NewGuid(), Email = email.Trim().ToLowerInvariant() };
                Invitations.Add(invitation);
            }
            invitation.TargetIdentifier ??= targetIdentifier;
            SendInvitationCode(invitation);
            return invitation;
        }

        public void SendInvitationCode(Invitation invitation)
        {
            invitation.Code = NewCode();
            invitation.ExpiresAt = DateTime.UtcNow.AddMinutes(CodeMinutes);
            Print($"invitation code for {invitation.Email}: {invitation.Code}");
        }
    }
}
