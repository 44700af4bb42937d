/*
 * Covers creating a chat, viewing a room's details, renaming it and editing its members and
 * invitees. Each test drives a logged-in phone through the pages, then checks the hub's stored
 * rooms under its lock. NewChat and OpenDetails bring a new session to the create page or to a
 * room's detail page. Invite types an address, waits for the contact search to settle, and taps
 * the search field's own row to submit it. Tapping the row number one past a member or invitee
 * label reaches the control printed right after it: its lock or remove button.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Device;
using Xunit;

namespace brataVik.Tests
{
    /// <summary>
    /// J16–J19: create a chat, see a room's details, rename it and edit its members, and the contact, invitee and
    /// title rules they rest on.
    /// </summary>
    public class RoomEditTests : AppTest
    {
        /// <summary>
        /// Serves both as the field to type into and as the text Number uses to find the search
        /// row.
        /// </summary>
        private const string ContactSearch = "search \"Enter Contact Name or Email\"";
        private const string TitleEntry = "entry \"Enter Chat Title\"";
        /// <summary>
        /// Used both as expected screen text and to decide when an alert's OK must be tapped.
        /// </summary>
        private const string AlreadyAdded = "Contact has already been added to chat.";
        /// <summary>
        /// The case room's id, used to look up that room in the hub after renaming or editing it.
        /// </summary>
        private static readonly Guid CaseRoom = Guid.Parse("10000000-0000-4000-8000-000000000001");

        [Fact]
        public void J16_CreateAChatWithTitleCaseMemberAndInviteeOpensTheRoom()
        {
            var phone = NewChat();
            // Creating with nothing filled in must show both validation messages together.
            Tap(phone, "CREATE");
            See(phone, "Chat Title is required.");
            See(phone, "At least one contact must be added.");

            Type(phone, TitleEntry, "Transport 20-01-0003");
            Tap(phone, "Associated daldaNex Case");
            Type(phone, "search \"Enter Donor Name or ID\"", "20-01");
            // A broad search lists only some cases and reports how many are hidden; narrowing to
            // one case removes the notice.
            See(phone, "... +20 cases not displayed, narrow search criteria");
            Type(phone, "search \"Enter Donor Name or ID\"", "0003");
            See(phone, "20-01-0003 - Bruce Banner - Adv. Health North");
            Gone(phone, "cases not displayed");
            Tap(phone, "20-01-0003 - Bruce Banner");
            See(phone, "== CreateChatPage");
            See(phone, "label: 20-01-0003 - Bruce Banner - Adv. Health North");

            Tap(phone, "Chat Members *");
            Type(phone, ContactSearch, "Nico");
            See(phone, "button: Nicole Chaparro / nchaparro@opo.example");
            Tap(phone, "Nicole Chaparro");
            See(phone, "label: Nicole Chaparro / nchaparro@opo.example");
            // An address that matches no contact is added as an invitee.
            Invite(phone, "guest@hospital.example");
            See(phone, "label: guest@hospital.example");

            // Three refusals follow: a domain not permitted, an address that already belongs to a
            // member, and a malformed address. The last two raise an alert that needs OK.
            Invite(phone, "friend@gmail.com");
            See(phone, "Email domain 'gmail.com' is not permitted for this environment.");
            Invite(phone, "nchaparro@opo.example");
            See(phone, AlreadyAdded);
            Tap(phone, "OK");
            Invite(phone, "not-an-email");
            See(phone, "The contact information added is not in the correct email format.");
            Tap(phone, "OK");
            Assert.DoesNotContain("label: friend@gmail.com", phone.Screen());
            Assert.DoesNotContain("label: not-an-email", phone.Screen());

            // Going back keeps the chosen member and invitee on the create page.
            phone.Run("back");
            See(phone, "== CreateChatPage");
            See(phone, "label: guest@hospital.example");
            Assert.Contains("label: Nicole Chaparro / nchaparro@opo.example", phone.Screen());
            Tap(phone, "CREATE");
            See(phone, "== MessagesPage");
            See(phone, "button: Transport 20-01-0003");

            lock (Hub)
            {
                var room = Hub.Rooms.Single(r => r.Title == "Transport 20-01-0003");
                // Members are compared in order: the creator first, then the added contact.
                Assert.Equal(new[] { UserId("bob@opo.example"), UserId("nchaparro@opo.example") }, room.Members);
                Assert.Equal(new[] { "guest@hospital.example" }, room.Invitees);
                Assert.Equal(Guid.Parse("941d3cb5-614b-4e95-81f9-6a765851b580"), room.ReferralId);
            }
            // An invitation must have been printed for the invitee.
            Assert.NotNull(Printed("guest@hospital.example"));

            phone.Run("back");
            See(phone, "== RoomsPage");
        }

        /// <summary>A chat the hub refuses for the session (its token gone) logs out, with no error dialog.</summary>
        [Fact]
        public void J16_ACreateRefusedForTheSessionLogsOutWithoutADialog()
        {
            var phone = NewChat();
            Type(phone, TitleEntry, "Transport");
            Tap(phone, "Chat Members *");
            Type(phone, ContactSearch, "Nico");
            See(phone, "button: Nicole Chaparro / nchaparro@opo.example");
            Tap(phone, "Nicole Chaparro");
            phone.Run("back");
            See(phone, "label: Nicole Chaparro / nchaparro@opo.example");
            // Clearing the hub's tokens drops the session, so the next request is refused.
            lock (Hub)
                Hub.Tokens.Clear();
            Tap(phone, "CREATE");
            See(phone, "== LoginPage");
            // Waits a second to make sure no alert appears late, then checks that the app recorded
            // no crash.
            Assert.DoesNotContain("!! alert", phone.Run("wait 1"));
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J17_RoomDetailsShowTitleCaseMembersAndInvitees()
        {
            var phone = OpenDetails("Case 20-01-0001");
            See(phone, "label: pending@hospital.example");
            var screen = phone.Screen();
            Assert.Contains("label: Case 20-01-0001", screen);
            Assert.Contains("daldaNex Case", screen);
            Assert.Contains("label: Martha Wayne", screen);
            Assert.Contains("label: Mercy General", screen);
            Assert.Contains("label: Alice Adams / alice@opo.example", screen);
            Assert.Contains("label: Bob Brown / bob@opo.example", screen);
            Assert.Contains("label: Nicole Chaparro / nchaparro@opo.example", screen);

            // A room without a case shows no case block.
            phone.Run("back");
            See(phone, "== MessagesPage");
            phone.Run("back");
            See(phone, "== RoomsPage");
            OpenDetails("Logistics", phone);
            See(phone, "label: Alice Adams / alice@opo.example");
            Assert.DoesNotContain("daldaNex Case", phone.Screen());
            Assert.DoesNotContain("Case ID:", phone.Screen());
        }

        [Fact]
        public void J18_RenameSavesANewTitleAndRefusesEmptyTooLongOrUnchanged()
        {
            var phone = OpenDetails("Case 20-01-0001");
            See(phone, "label: Case 20-01-0001");
            // The arrow beside the title opens the title editor.
            Tap(phone, "›");
            See(phone, "== ChatRoomTitleEditPage");
            See(phone, ": Case 20-01-0001");

            // Unchanged: nothing is sent and the page stays.
            Tap(phone, "Save");
            Assert.Contains("== ChatRoomTitleEditPage", phone.Screen());

            // The editor's entry is matched by its empty placeholder text.
            Type(phone, "entry \"\"", "");
            Tap(phone, "Save");
            See(phone, "Chat Title is required.");
            Type(phone, "entry \"\"", new string('x', 31));
            Tap(phone, "Save");
            See(phone, "Chat title must be 30 characters or less.");
            Assert.Contains("== ChatRoomTitleEditPage", phone.Screen());
            // After both refusals the hub still holds the old title.
            lock (Hub)
                Assert.Equal("Case 20-01-0001", Hub.Rooms.Single(r => r.ChatRoomId == CaseRoom).Title);

            // A 14-character title with an en dash is within the 30-character limit and is saved.
            Type(phone, "entry \"\"", "Case 0001 – OR");
            Tap(phone, "Save");
            See(phone, "== RoomDetailPage");
            See(phone, "label: Case 0001 – OR");
            lock (Hub)
                Assert.Equal("Case 0001 – OR", Hub.Rooms.Single(r => r.ChatRoomId == CaseRoom).Title);
        }

        [Fact]
        public void J19_EditMembersRemovesAddsInvitesAndKeepsTheCreatorLocked()
        {
            var phone = OpenDetails("Case 20-01-0001");
            See(phone, "label: pending@hospital.example");
            Tap(phone, "Chat Members *");
            See(phone, "== RoomDetailContactsPage");
            See(phone, "label: pending@hospital.example");

            // The creator's row carries the lock, which does nothing: no request, she stays.
            phone.Run($"tap {Number(phone, "Alice Adams /") + 1}");
            Assert.Contains("label: Alice Adams / alice@opo.example", phone.Screen());
            Assert.DoesNotContain("The chat room creator cannot be removed.", phone.Screen());

            // One row past a member's label is its remove button.
            phone.Run($"tap {Number(phone, "Nicole Chaparro /") + 1}");
            Gone(phone, "Nicole Chaparro");

            Type(phone, ContactSearch, "Ross");
            See(phone, "button: Ross Smithers / rsmithers@opo.example");
            Tap(phone, "Ross Smithers");
            See(phone, "label: Ross Smithers / rsmithers@opo.example");

            Invite(phone, "dana@opo.example");
            See(phone, "label: dana@opo.example");

            // Invitees are removed the same way, by the row after their label.
            phone.Run($"tap {Number(phone, "pending@hospital.example") + 1}");
            Gone(phone, "pending@hospital.example");

            lock (Hub)
            {
                var room = Hub.Rooms.Single(r => r.ChatRoomId == CaseRoom);
                // The creator stays first; the removed member is gone and the added one comes
                // last.
                Assert.Equal(new[] { UserId("alice@opo.example"), UserId("bob@opo.example"), UserId("rsmithers@opo.example") }, room.Members);
                Assert.Equal(new[] { "dana@opo.example" }, room.Invitees);
            }
            Assert.NotNull(Printed("dana@opo.example"));
        }

        /// <summary>
        /// The invitee checks that J16 does not reach: a registered user's address is shown as a match to tap, not
        /// invited; the user's own address and an invitee already listed (in other letter case) are refused.
        /// </summary>
        [Theory]
        [InlineData(null, "rsmithers@opo.example", "button: Ross Smithers / rsmithers@opo.example")]
        [InlineData(null, "BOB@opo.example", AlreadyAdded)]
        [InlineData("guest@hospital.example", "GUEST@hospital.example", AlreadyAdded)]
        public void InviteeCheckRefusesAddressesThatAreNotNewInvitees(string invited, string typed, string expected)
        {
            // Starts on the members page of a new chat.
            var phone = NewChat();
            Tap(phone, "Chat Members *");
            See(phone, "== CreateChatContactsPage");
            // Null means no invitee is listed beforehand.
            if (invited != null)
            {
                Invite(phone, invited);
                See(phone, $"label: {invited}");
            }

            // A registered user's address shows that user as a button to tap instead of being
            // invited. The user's own address, or an existing invitee typed in other letter case,
            // gets the alert.
            Invite(phone, typed);
            See(phone, expected);
            // Only the alert needs dismissing; the contact-match row does not.
            if (expected == AlreadyAdded)
                Tap(phone, "OK");
            // Whatever the case, the typed address must not become an invitee label.
            Assert.DoesNotContain($"label: {typed}", phone.Screen());
        }

        [Fact]
        public void RemovingAContactWhileSearchingShowsItAmongTheMatchesAgain()
        {
            var phone = NewChat();
            Tap(phone, "Chat Members *");
            Type(phone, ContactSearch, "Nico");
            See(phone, "button: Nicole Chaparro");
            Tap(phone, "Nicole Chaparro");
            See(phone, "label: Nicole Chaparro");

            Type(phone, ContactSearch, "Nico");
            // Once a contact is added, a new search for it shows no matches.
            See(phone, "No Matching brataVik Contacts");
            // The row after the member label removes the member, who then shows up again among the
            // matches.
            phone.Run($"tap {Number(phone, "label: Nicole Chaparro") + 1}");
            See(phone, "button: Nicole Chaparro / nchaparro@opo.example");
            Assert.DoesNotContain("label: Nicole Chaparro", phone.Screen());
        }

        /// <summary>The create page's title rules: blank is required, 31 characters is too long, 30 is fine.</summary>
        [Theory]
        [InlineData("   ", "Chat Title is required.")]
        [InlineData("123456789012345678901234567890X", "Chat title must be 30 characters or less.")]
        [InlineData("123456789012345678901234567890", null)]
        public void CreateTitleRules(string title, string message)
        {
            var phone = NewChat();
            Type(phone, TitleEntry, title);
            // No contact is added, so the contact message always appears and marks that validation
            // has run.
            Tap(phone, "CREATE");
            See(phone, "At least one contact must be added.");
            var screen = phone.Screen();
            // Null means a 30-character title is accepted and no title message of either kind
            // shows.
            if (message != null)
                Assert.Contains(message, screen);
            else
            {
                Assert.DoesNotContain("Chat Title is required.", screen);
                Assert.DoesNotContain("Chat title must be", screen);
            }
        }

        private Phone NewChat()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "NEW CHAT");
            Tap(phone, "NEW CHAT");
            See(phone, "== CreateChatPage");
            return phone;
        }

        /// <summary>From Rooms (after logging in as bob) through the room's messages to its details.</summary>
        private Phone OpenDetails(string title, Phone phone = null)
        {
            // Reuses the given phone when it already stands on the rooms page; otherwise logs in a
            // new one.
            phone ??= LogIn("bob@opo.example");
            // The room list comes with the rooms poll, every 15 s.
            See(phone, $"item: {title}", 35);
            Tap(phone, $"item: {title}");
            See(phone, $"button: {title}");
            Tap(phone, $"button: {title}");
            See(phone, "== RoomDetailPage");
            // For Logistics the wait is on a member label instead of the title.
            See(phone, "label: " + (title == "Logistics" ? "Bob Brown" : title));
            return phone;
        }

        /// <summary>Types an address in the contact search, lets its search settle and presses search.</summary>
        private static void Invite(Phone phone, string email)
        {
            Type(phone, ContactSearch, email);
            var until = DateTime.UtcNow.AddSeconds(10);
            // Waits up to 10 s for either the no-match text or a contact button of the form "Name
            // / address". It does not fail on timeout.
            while (!Regex.IsMatch(phone.Screen(), "No Matching brataVik Contacts|button: .+ / ") && DateTime.UtcNow < until)
                System.Threading.Thread.Sleep(100);
            // Tapping the search field's own row submits the typed text.
            phone.Run($"tap {Number(phone, ContactSearch)}");
        }

        private Guid UserId(string email)
        {
            lock (Hub)
                return Hub.Users.Single(u => u.Email == email).UserId;
        }
    }
}
