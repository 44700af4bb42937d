/*
 * Drives the Android head of the app end to end against the shared Hub. Each test starts a phone,
 * logs in, and then sends it push payloads, lifecycle commands (pause, resume, trim, back, menu)
 * and taps, and checks the screen text and the hub's device list. Push payloads come from the hub
 * itself: under its lock it posts a message or pushes a new room, and the test lifts the printed
 * "push to token: payload" line, so the phone gets what the hub would send. WaitForDevice has to
 * run before NewMessageFromAlice, which looks up bob's single registered token. The reflection
 * helpers reach the phone's engine and its own load context, because the app's types there are not
 * the test's.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Device;
using Xunit;

namespace brataVik.Tests
{
    /// <summary>
    /// The Android head's jobs: device registration, push notifications and opening them (J23), the unread reminder
    /// (J24) and the rest of MainActivity.
    /// </summary>
    public class NotificationTests : AppTest
    {
        /// <summary>
        /// The host identifier that the hub's pushes carry. The J23 theory swaps it for another
        /// GUID to make a push belong to a different host.
        /// </summary>
        private const string Opo = "11111111-1111-4111-8111-111111111111";
        /// <summary>
        /// The screen lists each posted notification as "#n [channel] title: body", so the channel
        /// ids are matched in brackets.
        /// </summary>
        private const string NewMessageChannel = "[brataVik_new_message_notification_channel]";
        private const string UnreadChannel = "[brataVik_unread_message_notification_channel]";

        [Fact]
        public void Registration_LoginRegistersTheFirebaseTokenAndANewTokenReplacesIt()
        {
            // Both StartPhone calls share this folder, so the second start is a relaunch of the
            // same install with its stored login.
            var folder = NewDataFolder();
            var phone = LogIn("bob@opo.example", phone: StartPhone(folder));
            See(phone, "== RoomsPage");
            // A null token excludes nothing, so any device registered for bob will do.
            var first = WaitForDevice("bob@opo.example", null);
            Assert.Equal(1, first.DeviceType);
            Assert.Contains(":APA91b", first.DeviceToken);

            // The next run of the device gets a new FCM token: OnNewToken registers it in place of the old one.
            Quit(phone);
            phone = StartPhone(folder);
            // Passing the first token waits for a different one. The lock below then checks that
            // the old token was removed and not only added to.
            var second = WaitForDevice("bob@opo.example", first.DeviceToken);
            // The hub's lists are read under its lock, as every helper here does.
            lock (Hub)
                Assert.DoesNotContain(Hub.Devices, d => d.DeviceToken == first.DeviceToken);
            Assert.Equal(1, second.DeviceType);
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J23_APushOnAnotherPagePostsANotificationThatOpensTheRoom()
        {
            var phone = BobOnProfile();

            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way"));
            See(phone, $"#1 {NewMessageChannel} Case 20-01-0001: Alice Adams: Kidney is on its way");

            // Android pauses the app in front, hands it the intent and resumes it: no reminder stays behind.
            phone.Run("open 1");
            InRoom(phone, "Case 20-01-0001");
            See(phone, "Kidney is on its way");
            // Opening the notification leaves none posted: no reminder is added when the app
            // pauses and resumes for the intent.
            Assert.Contains("-- notifications: 0", phone.Run("notifications"));
            phone.Run("back");
            See(phone, "== RoomsPage");
            Assert.Empty(phone.Crashes);
        }

        /// <summary>Each notification opens the room of its own push; one without a title and body is posted too.</summary>
        [Fact]
        public void J23_TwoPushesPostTwoNotificationsThatEachOpenTheirOwnRoom()
        {
            var phone = BobOnProfile();

            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way"));
            See(phone, $"#1 {NewMessageChannel} Case 20-01-0001: Alice Adams: Kidney is on its way");
            // Strips each title=… and body=… pair, with a quoted or bare value and its trailing
            // space. For example, "title=T body=B action=X" becomes "action=X", so the second push
            // has neither and is still posted as #2.
            phone.Run("push " + System.Text.RegularExpressions.Regex.Replace(NewMessageFromAlice("Logistics", "Van leaves at 9"), "(title|body)=(\"[^\"]*\"|\\S+) ", ""));
            See(phone, $"#2 {NewMessageChannel}");

            // Opening #1 after #2 was posted must still reach the first push's room, not the
            // latest one.
            phone.Run("open 1");
            InRoom(phone, "Case 20-01-0001");
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J23_APushForANewChatOpensTheNewRoom()
        {
            var phone = BobOnProfile();

            phone.Run("push " + NewChatByAlice("Transport"));
            See(phone, $"#1 {NewMessageChannel} Transport: Alice Adams added you to a chat.");

            phone.Run("open 1");
            InRoom(phone, "Transport");
            phone.Run("back");
            // Back from the new room shows it in the list, so the pushed room is known to the app
            // and not only opened.
            See(phone, "item: Transport");
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J23_ANotificationOpenedWhileLoggedOutOpensTheRoomAfterLogin()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            WaitForDevice("bob@opo.example", null);
            Tap(phone, "Logistics");
            See(phone, "== MessagesPage");
            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way"));
            See(phone, NewMessageChannel);

            // The notification was posted while logged in. Opened after logout it shows the login
            // page, and the room opens only once bob logs in again.
            LogOut(phone);
            phone.Run("open 1");
            See(phone, "== LoginPage");

            LogIn("bob@opo.example", phone: phone);
            InRoom(phone, "Case 20-01-0001");
            See(phone, "Kidney is on its way");
            Assert.Empty(phone.Crashes);
        }

        /// <summary>
        /// One case per bad key: no action, the Deleted action, an identifier that is not a GUID,
        /// and an unreadchatroom that is not a number.
        /// </summary>
        [Theory]
        [InlineData("title=T body=B identifier=" + Opo + " chatroomid={room} unreadchatroom=1")]
        [InlineData("title=T body=B action=Deleted identifier=" + Opo + " chatroomid={room} unreadchatroom=1")]
        [InlineData("title=T body=B action=NewMessage identifier=ICI10246TC chatroomid={room} unreadchatroom=1")]
        [InlineData("title=T body=B action=NewMessage identifier=" + Opo + " chatroomid={room} unreadchatroom=one")]
        public void J23_APushWithAMissingOrBadKeyIsIgnored(string payload)
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            WaitForDevice("bob@opo.example", null);
            Tap(phone, "Logistics");
            See(phone, "== MessagesPage");

            // Only the chosen key is bad; the room id is real so the rest of the payload is valid.
            phone.Run("push " + payload.Replace("{room}", RoomId("Case 20-01-0001").ToString()));
            // A valid push after it shows the push was handled, and only the valid one was posted.
            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way"));
            See(phone, "Kidney is on its way");
            // The count of one shows the bad push posted nothing, while the valid push after it
            // was handled.
            Assert.Contains("-- notifications: 1", phone.Run("notifications"));
        }

        /// <summary>
        /// On the rooms page, a push for the same host is held back and one for another host is
        /// posted. Inside a room, a push for that room is held back and one for another room is
        /// posted.
        /// </summary>
        [Theory]
        [InlineData("rooms", Opo, false)]
        [InlineData("rooms", "22222222-2222-4222-8222-222222222222", true)]
        [InlineData("the room", Opo, false)]
        [InlineData("another room", Opo, true)]
        public void J23_APushIsNotShownOnItsHostsRoomsPageNorInItsRoom(string where, string host, bool posted)
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            WaitForDevice("bob@opo.example", null);
            if (where != "rooms")
            {
                var room = where == "the room" ? "Case 20-01-0001" : "Logistics";
                Tap(phone, room);
                InRoom(phone, room);
            }

            // Rewriting the identifier pair moves the push to another host without changing
            // anything else.
            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way").Replace("identifier=" + Opo, "identifier=" + host));
            // An absence cannot be waited for, so the phone gets two seconds to post before the
            // screen is read.
            phone.Run("wait 2");
            Assert.Equal(posted, phone.Screen().Contains(NewMessageChannel));
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J24_LeavingWithUnreadMessagesPostsAReminderThatReturningClears()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            WaitForDevice("bob@opo.example", null);
            Tap(phone, "Logistics");
            InRoom(phone, "Logistics");
            // The push is for another room than the open one, so it is posted.
            phone.Run("push " + NewMessageFromAlice("Case 20-01-0001", "Kidney is on its way"));
            See(phone, NewMessageChannel);

            phone.Run("pause");
            // Pausing adds a second notification on the unread channel with a count of one.
            See(phone, $"#2 {UnreadChannel} Unread Messages: You have unread messages. (1)");

            // Returning clears every notification, the new-message one too.
            phone.Run("resume");
            InRoom(phone, "Logistics");
            // Gone waits for the whole notifications header to disappear.
            Gone(phone, "-- notifications");
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J24_LeavingWithNothingUnreadPostsNothing()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "== RoomsPage");
            phone.Run("pause");
            // The wait gives a reminder time to appear before the count is read.
            phone.Run("wait 1");
            Assert.Contains("-- notifications: 0", phone.Run("notifications"));
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void MainActivity_BackClosesAnOpenPopupBeforeLeavingThePage()
        {
            var phone = LogIn("carol@opo.example");
            // Carol's login shows the no-access popup, which the back key has to close first.
            See(phone, "You currently do not have access");

            phone.Run("back");
            Gone(phone, "You currently do not have access");
            See(phone, "== LoginPage");
        }

        [Fact]
        public void MainActivity_CreatesBothChannelsAndLeavesTheWindowOpenInDevelopment()
        {
            var phone = StartPhone();
            See(phone, "== CarouselPage");

            // The channels are read from the static Channels of the NotificationManager type that
            // this phone loaded, and each is formatted as "Id Importance".
            var channels = ((System.Collections.IEnumerable)PhoneType(phone, "Android.App.NotificationManager")
                .GetProperty("Channels").GetValue(null)).Cast<object>()
                .Select(c => $"{Get(c, "Id")} {Get(c, "Importance")}").ToList();
            // The order of the expected array matters: the new-message channel first, then the
            // unread one.
            Assert.Equal(new[] { "brataVik_new_message_notification_channel High", "brataVik_unread_message_notification_channel Min" }, channels);

            // The shipped settings name the Development environment, so screenshots stay allowed.
            var window = Get(Engine(phone, "_activity"), "Window");
            // The window's flags printed as text must not name Secure, so the secure flag is not
            // set.
            Assert.DoesNotContain("Secure", Get(Get(window, "Attributes"), "Flags").ToString());
        }

        [Fact]
        public void MainActivity_LowMemorySendsTheMemoryPressureEvent()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "== RoomsPage");
            // Trace.Listeners is global, so the listener is removed in finally and does not keep
            // collecting after this test.
            using var listener = new Listener();
            Trace.Listeners.Add(listener);
            try
            {
                phone.Run("trim");
                // Polls for up to five seconds; on failure the message shows all captured trace
                // text.
                Assert.True(SpinWait.SpinUntil(() => listener.Text.Contains("TrackEvent Memory Pressure"), TimeSpan.FromSeconds(5)), listener.Text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void MainActivity_EachTouchExtendsTheSession()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            // Application.Current is taken from the phone's own load context, because the test's
            // copy of the type has no running app.
            var properties = (System.Collections.IDictionary)Get(PhoneType(phone, "Xamarin.Forms.Application").GetProperty("Current").GetValue(null), "Properties");
            // The last activity long ago, as after a long pause; opening the menu is a touch that calls no hub.
            properties["LastKnownAppActivityTime"] = DateTime.Now.AddHours(-3);
            var touched = DateTime.Now;

            phone.Run("menu");
            // The stamp now lies between the moment before the tap and now, so the menu tap
            // refreshed it from three hours back.
            Assert.InRange((DateTime)properties["LastKnownAppActivityTime"], touched, DateTime.Now);
        }

        // ---- helpers ----

        /// <summary>Bob logged in with his device registered at the hub, on another page than the rooms.</summary>
        private Phone BobOnProfile()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            WaitForDevice("bob@opo.example", null);
            // Leaving the rooms page matters: there a push for bob's own host would not be posted.
            phone.Run("menu");
            Tap(phone, "Profile");
            See(phone, "== ProfilePage");
            return phone;
        }

        private void LogOut(Phone phone)
        {
            phone.Run("menu");
            Tap(phone, "Profile");
            See(phone, "== ProfilePage");
            Tap(phone, "Log Out");
            See(phone, "Are you sure you want to log out?");
            Tap(phone, "OK");
            See(phone, "== LoginPage");
        }

        /// <summary>
        /// Polls for up to 15 seconds for the messages page and a button with the title followed by
        /// a space, so a longer title that starts with it doesn't match.
        /// </summary>
        private static void InRoom(Phone phone, string title) =>
            Assert.True(SpinWait.SpinUntil(() => phone.Screen().StartsWith("== MessagesPage") && phone.Screen().Contains($"button: {title} "), TimeSpan.FromSeconds(15)),
                $"not in the room {title}:\n{phone.Screen()}");

        private Guid RoomId(string title)
        {
            // Single throws unless exactly one room has the title.
            lock (Hub)
                return Hub.Rooms.Single(r => r.Title == title).ChatRoomId;
        }

        /// <summary>Alice posts in the room as another member does; returns the push payload the hub printed for bob.</summary>
        private string NewMessageFromAlice(string title, string content)
        {
            string line;
            lock (Hub)
            {
                var room = Hub.Rooms.Single(r => r.Title == title);
                // Single requires exactly one device for bob, so WaitForDevice must have run
                // first.
                var bobsToken = Hub.Devices.Single(d => d.UserId == Hub.FindUser("bob@opo.example").UserId).DeviceToken;
                Hub.PostMessage(room, Hub.FindUser("alice@opo.example").UserId, content);
                // Printed keeps every line, so the last push to bob's token is the one this post
                // produced.
                line = Hub.Printed.Last(l => l.StartsWith($"push to {bobsToken}: "));
            }
            // Takes the text after the first ": ". The token's own colon (":APA91b…") is not
            // followed by a space, so "push to x:APA91b…: title=T" yields "title=T".
            return line.Substring(line.IndexOf(": ", StringComparison.Ordinal) + 2);
        }

        /// <summary>Alice opens a chat with bob, as creating it on her phone does; returns the push the hub printed for bob.</summary>
        private string NewChatByAlice(string title)
        {
            string line;
            lock (Hub)
            {
                var alice = Hub.FindUser("alice@opo.example");
                var bob = Hub.FindUser("bob@opo.example");
                // The room is built directly in the hub under host Opo, with alice and bob as
                // members, before the push names it.
                var room = new Hub.Room
                {
                    ChatRoomId = Guid.NewGuid(), TargetIdentifier = Opo, Title = title, CreatedBy = alice.UserId,
                    CreatedOn = DateTime.UtcNow, Members = { alice.UserId, bob.UserId },
                };
                Hub.Rooms.Add(room);
                Hub.Push(bob.UserId, "NewChatRoom", room, alice.Name + " added you to a chat.");
                // Only bob is pushed here, so the last "push to " line of any token is his.
                line = Hub.Printed.Last(l => l.StartsWith("push to "));
            }
            return line.Substring(line.IndexOf(": ", StringComparison.Ordinal) + 2);
        }

        /// <summary>Waits until the user has a device registered whose token is not <paramref name="not"/>.</summary>
        private Hub.Device WaitForDevice(string email, string not)
        {
            Hub.Device device = null;
            // Each poll takes the hub lock again and looks for a device of the user whose token
            // differs from not.
            SpinWait.SpinUntil(() =>
            {
                lock (Hub)
                    device = Hub.Devices.FirstOrDefault(d => d.UserId == Hub.FindUser(email).UserId && d.DeviceToken != not);
                return device != null;
            }, TimeSpan.FromSeconds(15));
            // After the 15-second timeout device is still null, and this assertion fails with the
            // e-mail.
            Assert.True(device != null, $"no new device registered for {email}");
            return device;
        }

        private static object Engine(Phone phone, string field)
        {
            // Reads the phone's private _engine, then a private field of the engine by name.
            var engine = typeof(Phone).GetField("_engine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(phone);
            return engine.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
        }

        /// <summary>A type as the app on this phone sees it (each phone loads the app afresh).</summary>
        private static Type PhoneType(Phone phone, string name)
        {
            var engine = typeof(Phone).GetField("_engine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(phone);
            // Searches only the assemblies in the engine's load context. First throws if none of
            // them defines the type.
            return AssemblyLoadContext.GetLoadContext(engine.GetType().Assembly).Assemblies
                .Select(a => a.GetType(name)).First(t => t != null);
        }

        /// <summary>
        /// Looks up public and non-public instance properties, so members the app keeps internal
        /// can be read too.
        /// </summary>
        private static object Get(object target, string property) =>
            target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        private sealed class Listener : TraceListener
        {
            /// <summary>
            /// Trace can write from any thread, so every access to the builder is locked.
            /// </summary>
            private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();

            public string Text
            {
                get
                {
                    lock (_text)
                        return _text.ToString();
                }
            }

            public override void Write(string message)
            {
                lock (_text)
                    _text.Append(message);
            }

            /// <summary>
            /// Every line ends with "\n", so the captured text can be searched whole.
            /// </summary>
            public override void WriteLine(string message) => Write(message + "\n");
        }
    }
}
