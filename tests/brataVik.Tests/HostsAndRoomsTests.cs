/*
 * Drives a simulated phone through picking a host, the flyout menu, the rooms list with its order
 * and search, and the training-system switch, checking the screen text it renders. Each test logs
 * in a seeded user through the AppTest helpers, taps and types by visible text, and asserts on
 * lines of phone.Screen(). Hub state is changed inside lock (Hub), either before the phone starts
 * or while it polls: a message is posted, a case is edited or rooms are added. Items reads the
 * numbered "item:" lines so a whole order can be compared at once, and TapNext taps the element
 * numbered one after a label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Device;
using Hub;
using Xunit;

namespace brataVik.Tests
{
    /// <summary>J09–J12 and J20: pick a host, the flyout menu, the rooms list and its search, training systems.</summary>
    public class HostsAndRoomsTests : AppTest
    {
        /// <summary>
        /// Id of the seeded Mercy OPO host, used to look the host up with Hub.FindHost and as
        /// TargetIdentifier, so rooms added here belong to that host.
        /// </summary>
        private const string Mercy = "11111111-1111-4111-8111-111111111111";

        [Fact]
        public void J09_ASeveralHostUserPicksAHostWithItsUnreadCountAndSwitchesToAnotherFromTheMenu()
        {
            // Alice belongs to several hosts, so she lands on the host picker, where each host
            // shows its unread count.
            var phone = LogIn("alice@opo.example");
            See(phone, "item: Mercy OPO (OPO) | 1 unread");
            See(phone, "item: Adv. Health North (TC)");
            // The training host stays out of the list until the Profile switch turns it on, as J20
            // shows.
            Assert.DoesNotContain("Training", phone.Screen());

            Tap(phone, "Mercy OPO");
            // The single unread message counted on the host is the one in Logistics.
            See(phone, "item: Logistics | 1 unread");

            phone.Run("menu");
            // This menu item appears only for a user with several hosts; J10 checks that it is
            // absent for Bob.
            Tap(phone, "Change daldaNex Environment");
            See(phone, "item: Adv. Health North");
            Tap(phone, "Adv. Health North");
            See(phone, "== RoomsPage");
            // Alice has no rooms on this host, so the rooms page shows its empty state.
            See(phone, "You have no chat rooms yet.");
            phone.Run("menu");
            // The menu names the current host with its type in parentheses.
            See(phone, "label: Adv. Health North (TC)");
        }

        [Fact]
        public void J10_EachMenuItemResetsTheStackToItsPageAndTheHostItemNeedsSeveralHosts()
        {
            // Bob has one host, so login goes straight to his rooms and the case room can be
            // opened without picking a host.
            var phone = LogIn("bob@opo.example");
            See(phone, "item: Case 20-01-0001");
            Tap(phone, "Case 20-01-0001");
            See(phone, "== MessagesPage");

            phone.Run("menu");
            See(phone, "label: Mercy OPO (OPO)");
            // With a single host, the menu offers no host switch.
            Assert.DoesNotContain("Change daldaNex Environment", phone.Screen());
            Tap(phone, "Profile");
            See(phone, "== ProfilePage");
            phone.Run("back");
            // Back keeps Profile on screen because the menu item reset the stack to that page
            // alone.
            See(phone, "== ProfilePage");

            phone.Run("menu");
            Tap(phone, "About");
            See(phone, "== AboutPage");
            phone.Run("back");
            See(phone, "== AboutPage");

            phone.Run("menu");
            Tap(phone, "Rooms");
            See(phone, "== RoomsPage");
            See(phone, "item: Logistics");
            phone.Run("back");
            // The MessagesPage opened before the menu is not under Rooms any more, because the
            // menu reset the stack.
            Assert.DoesNotContain("== MessagesPage", phone.Screen());
        }

        [Fact]
        public void J11_RoomsShowUnreadFirstAndAnotherMembersMessageMovesItsRoomUp()
        {
            var phone = LogIn("alice@opo.example");
            See(phone, "item: Mercy OPO");
            Tap(phone, "Mercy OPO");
            See(phone, "item: Case 20-01-0001");
            // Logistics is first because it holds Alice's only unread message; the case room
            // follows.
            Assert.Equal(new[] { "Logistics | 1 unread", "Case 20-01-0001" }, Items(phone));

            // Bob, another member, posts into the case room, so for Alice it gains an unread
            // message and becomes the room with the newest message.
            lock (Hub)
                Hub.PostMessage(Hub.Rooms.Single(r => r.Title == "Case 20-01-0001"), Hub.FindUser("bob@opo.example").UserId, "Update");
            // The rooms poll every 15 s.
            See(phone, "item: Case 20-01-0001 | 1 unread", 25);
            // Both rooms are unread now, and the case room has the newer message, so it moves
            // above Logistics.
            Assert.Equal(new[] { "Case 20-01-0001 | 1 unread", "Logistics | 1 unread" }, Items(phone));

            // Opening a room and leaving it reads it.
            Tap(phone, "Logistics");
            See(phone, "Van leaves at 9");
            phone.Run("back");
            // The trailing newline makes the match fail while the caption still ends in an unread
            // count.
            See(phone, "item: Logistics\n");
            Assert.Equal(new[] { "Case 20-01-0001 | 1 unread", "Logistics" }, Items(phone));

            Tap(phone, "pull to refresh");
            Gone(phone, "refreshing");
            // A full refresh gives the same order, so the read of Logistics is kept after a fresh
            // load from the hub and not only in the list on screen.
            Assert.Equal(new[] { "Case 20-01-0001 | 1 unread", "Logistics" }, Items(phone));
        }

        [Fact]
        public void J12_SearchingRoomsOpensTheChosenResultAndOneCharacterDoesNothing()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "item: Logistics");

            Type(phone, "search \"Search Chats", "logi");
            // The matched part is shown bold in the title's own casing ("Logi" for the query
            // "logi").
            See(phone, "item: Logistics (bold: Logi)");

            // A one-character query leaves the results as they are.
            Type(phone, "search \"Search Chats", "z");
            // Gives the app a moment to react before checking that the one-character query changed
            // nothing.
            phone.Run("wait 1");
            Assert.Contains("item: Logistics (bold: Logi)", phone.Screen());

            Tap(phone, "Logistics (bold: Logi)");
            See(phone, "== MessagesPage");
            // The chosen result opens that room, with its member count in the header.
            See(phone, "Logistics 2 Members");
        }

        [Theory]
        [InlineData("logi", "Logistics (bold: Logi)")] // room title
        [InlineData("NICOLE", "Case 20-01-0001 | Nicole Chaparro (bold: Nicole)")] // member name, any case
        [InlineData("chaparro@", "Case 20-01-0001 | nchaparro@opo.example (bold: chaparro@)")] // member e-mail
        [InlineData("pending@", "Case 20-01-0001 | pending@hospital.example (bold: pending@)")] // invitee e-mail
        [InlineData("01-0001", "Case 20-01-0001 (bold: 01-0001) | 20-01-0001 (bold: 01-0001)")] // case id (in the title too)
        [InlineData("zzz", "No results for \"zzz\"")]
        public void J12_SearchMatchesTitlesMembersInviteesAndCasesAndHighlightsTheMatch(string query, string result)
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "item: Case 20-01-0001");
            Type(phone, "search \"Search Chats", query);
            // The trailing newline pins the whole item line, so a row with extra text after the
            // expected caption fails; the NICOLE row shows that a match in any case is shown bold
            // in the stored casing.
            See(phone, "item: " + result + "\n");
        }

        [Fact]
        public void J12_ACaseWithoutAUnosIdIsFoundByItsDonorId()
        {
            lock (Hub)
            {
                var found = Hub.FindHost(Mercy).Cases.Single(c => c.CaseId == "20-01-0001");
                // A case without a UNOS id has to be found through its donor id instead.
                found.UnosId = null;
                found.DonorId = "DN4711";
            }
            var phone = LogIn("bob@opo.example");
            See(phone, "item: Case 20-01-0001");
            Type(phone, "search \"Search Chats", "DN47");
            See(phone, "item: Case 20-01-0001 | DN4711 (bold: DN47)\n");
            // No crash was recorded while the search met the null UnosId.
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J11_RoomsSortUnreadFirstThenNewestMessageThenMostUnreadThenOldestThenTitle()
        {
            lock (Hub)
            {
                var now = DateTime.UtcNow;
                var bob = Hub.FindUser("bob@opo.example").UserId;
                var alice = Hub.FindUser("alice@opo.example").UserId;
                // Adds a Mercy room created the given minutes ago, with Alice and Bob as members
                // and one message per tuple, posted by Alice at that age with the title as its
                // text.
                Room Add(string title, int createdMinutesAgo, params (int MinutesAgo, bool Unread)[] messages)
                {
                    var room = new Room { ChatRoomId = Guid.NewGuid(), TargetIdentifier = Mercy, Title = title, CreatedBy = alice,
                                          CreatedOn = now.AddMinutes(-createdMinutesAgo), Members = { alice, bob } };
                    Hub.Rooms.Add(room);
                    foreach (var message in messages)
                    {
                        Hub.NewMessage(room, alice, title, now.AddMinutes(-message.MinutesAgo));
                        // Marking each read message right after it is posted leaves only the later
                        // ones unread for Bob, so Echo, with both messages unread, counts 2.
                        if (!message.Unread)
                            Hub.MarkRead(bob, room);
                    }
                    // TryAdd keeps an entry that MarkRead already wrote; otherwise it gives Bob a
                    // zero entry for the room, including rooms that have no messages.
                    Hub.LastRead.TryAdd((bob, room.ChatRoomId), 0);
                    return room;
                }

                // Expected order, traced: Echo and Mike are unread and both have their newest
                // message 120 min ago, so the one with more unread messages wins (2 over 1). The
                // read rooms follow, newest message first, with Zulu at 5 min ahead of Alpha at 60
                // min and the seeded rooms where they fall. The rooms without messages come last,
                // oldest first, so Delta (20 min) leads, and Bravo and Charlie (both 10 min) are
                // ordered by title.
                Add("Zulu", 200, (5, false));
                Add("Alpha", 200, (60, false));
                Add("Mike", 200, (120, true));
                Add("Echo", 200, (121, true), (120, true));
                Add("Charlie", 10);
                Add("Bravo", 10);
                Add("Delta", 20);
            }

            var phone = LogIn("bob@opo.example");
            // Charlie is last in the expected order, so the list is waited for before it is
            // compared.
            See(phone, "item: Charlie");
            Assert.Equal(new[] { "Echo | 2 unread", "Mike | 1 unread", "Zulu", "Logistics", "Alpha", "Case 20-01-0001", "Delta", "Bravo", "Charlie" },
                         Items(phone));
        }

        /// <summary>
        /// Runs once with the training host picked and once with the ordinary Mercy host, while the
        /// training switch is on.
        /// </summary>
        [Theory]
        [InlineData("Mercy OPO Training", true)]
        [InlineData("Mercy OPO (OPO)", false)]
        public void J20_ProfileShowsTheUserAndTheTrainingSwitchAddsTheTrainingHostAndOffLeavesIt(string host, bool training)
        {
            var phone = LogIn("alice@opo.example");
            See(phone, "item: Mercy OPO (OPO)");
            Assert.DoesNotContain("Training", phone.Screen());

            phone.Run("menu");
            Tap(phone, "Profile");
            See(phone, "label: alice@opo.example");
            Assert.Contains("label: Alice\n", phone.Screen());
            Assert.Contains("label: Adams\n", phone.Screen());
            // The switch is the element right after its label.
            TapNext(phone, "Display Training Systems");
            See(phone, "switch: on");

            phone.Run("menu");
            Tap(phone, "Change daldaNex Environment");
            See(phone, "item: Mercy OPO Training (Training)");
            Tap(phone, host);
            See(phone, "== RoomsPage");
            See(phone, training ? "item: Training drill" : "item: Logistics");
            // The training label appears only when the current host is the training one.
            Assert.Equal(training, phone.Screen().Contains("label: Training\n"));

            // Switched off while on the training host, the host is dropped: the menu loses its name and Rooms.
            phone.Run("menu");
            Tap(phone, "Profile");
            See(phone, "label: alice@opo.example");
            See(phone, "switch: on");
            TapNext(phone, "Display Training Systems");
            phone.Run("menu");
            See(phone, "button: Profile");
            // Only when the current host was the training one is it dropped, taking the host name
            // and the Rooms button from the menu.
            Assert.Equal(!training, phone.Screen().Contains("label: Mercy OPO"));
            Assert.Equal(!training, phone.Screen().Contains("button: Rooms"));

            Tap(phone, "Change daldaNex Environment");
            See(phone, "item: Mercy OPO (OPO)");
            // With the switch off, the training host is gone from the picker again.
            Assert.DoesNotContain("Mercy OPO Training", phone.Screen());
        }

        /// <summary>The captions of the items on the screen, in order.</summary>
        private static List<string> Items(Phone phone) =>
            Regex.Matches(phone.Screen(), @"^\s*\d+\. item: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.TrimEnd('\r')).ToList();

        /// <summary>Taps the element after the one that holds the text (a switch after its label).</summary>
        private static string TapNext(Phone phone, string text) => phone.Run($"tap {Number(phone, text) + 1}");
    }
}
