/*
 * Tests the message screen: reading a room grouped by local day, sending with its Sending, sent
 * and Failed states, the 500-character cap, chat commands and link detection. OpenRoom logs in Bob
 * and opens a room by its title. Room reads the shared hub and is called only inside lock (Hub).
 * Holding that lock while tapping send keeps the hub from answering, so "Sending..." or
 * "Processing..." can be seen, and releasing it lets the reply through. SendButton and Last take
 * element numbers from the numbered screen lines, and LinkableLabel is tested directly without a
 * phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using brataVik.Controls;
using brataVik.DTO;
using Device;
using Hub;
using Xunit;

namespace brataVik.Tests
{
    public class MessagesTests : AppTest
    {
        private const string CaseRoom = "Case 20-01-0001";
        private const string Logistics = "Logistics";
        /// <summary>
        /// Ids of the seeded users: Bob is the phone's user, and Alice posts as another member.
        /// </summary>
        private static readonly Guid Alice = Guid.Parse("a11ce000-0000-4000-8000-000000000001");
        private static readonly Guid Bob = Guid.Parse("b0b00000-0000-4000-8000-000000000002");

        [Fact]
        public void J13_ReadARoomShowsItsMessagesByDayAndSide_NewOnesWithLinks_AndLeavesARoomTheUserWasRemovedFrom()
        {
            var phone = OpenRoom(CaseRoom);
            // The header shows the room title and its member count.
            See(phone, "button: Case 20-01-0001 4 Members");
            lock (Hub)
                See(phone, "label: " + Day(Room(CaseRoom).Messages[0].CreatedOn.ToLocalTime()));
            See(phone, "| Donor arrived at Mercy General");
            Assert.Matches(@"item: Alice Adams - [^\n]*\| Donor arrived at Mercy General\r?\n", phone.Screen());
            // The user's own messages are marked "(right)"; the others' messages are not.
            Assert.Matches(@"item: Bob Brown - [^\n]*\| OR booked for 14:00  \(right\)", phone.Screen());
            // A system message appears under the name dorvoTo.
            Assert.Matches(@"item: dorvoTo - [^\n]*\| Case 20-01-0001 linked\r?\n", phone.Screen());

            // Another member posts: it appears within the polling interval, its URL and number as links.
            lock (Hub)
                Hub.PostMessage(Room(CaseRoom), Alice, "Call me at 555-0100 or see https://example.org");
            // The longer timeout gives the room's polling time to bring in the new message.
            See(phone, "| Call me at 555-0100 or see https://example.org", 10);
            See(phone, "link: https://example.org");
            // The URL becomes a link as it stands, and the number becomes a tel: link.
            See(phone, "link: tel:555-0100");

            Tap(phone, "4 Members");
            See(phone, "== RoomDetailPage");
            phone.Run("back");
            See(phone, "== MessagesPage");

            lock (Hub)
                Room(CaseRoom).Members.Remove(Bob);
            See(phone, "== RoomsPage", 10);
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public async Task J14_SendAMessageShowsSendingThenSent_CutsALongText_IgnoresBlank_AndFailsWithoutTheHub()
        {
            var phone = OpenRoom(CaseRoom);
            Type(phone, "editor \"Send a Message\"", "Hello team");
            lock (Hub)
            {
                // The hub answers only when the test lets go of it.
                phone.Run($"tap {SendButton(phone)}");
                // While the lock is held the message shows "Sending..." on the right side.
                See(phone, "| Hello team | Sending...  (right)");
                // The editor is emptied at once, before the hub answers.
                Assert.Contains("editor \"Send a Message\": \n", phone.Screen());
            }
            // Once the lock is released the hub answers and the status drops.
            See(phone, "| Hello team  (right)");
            lock (Hub)
                Assert.Contains(Room(CaseRoom).Messages, m => m.Content == "Hello team" && m.UserId == Bob);

            int count;
            lock (Hub)
                count = Room(CaseRoom).Messages.Count;
            // A message of blanks only is typed; sending it adds no message on the hub and shows
            // no "Sending...".
            Type(phone, "editor \"Send a Message\"", "\"   \"");
            phone.Run($"tap {SendButton(phone)}");
            lock (Hub)
                Assert.Equal(count, Room(CaseRoom).Messages.Count);
            Assert.DoesNotContain("Sending...", phone.Screen());

            Type(phone, "editor \"Send a Message\"", new string('x', 600));
            // Typing 600 characters raises the length alert.
            See(phone, "\"Message Length Exceeded\": Cannot exceed 500 Max Characters");
            Tap(phone, "OK");
            // The editor keeps only the first 500 characters.
            See(phone, "editor \"Send a Message\": " + new string('x', 500) + "\n");

            Type(phone, "editor \"Send a Message\"", "Are you there");
            await StopHub();
            phone.Run($"tap {SendButton(phone)}");
            // With the hub stopped, the message stays in the list marked Failed, and nothing
            // crashes.
            See(phone, "| Are you there | Failed  (right)");
            Assert.Empty(phone.Crashes);
        }

        [Fact]
        public void J15_RunAChatCommandFromTheCommandList_AndNoCommandButtonWithoutACase()
        {
            var phone = OpenRoom(CaseRoom);
            // In a case room the first image button opens the command list.
            Tap(phone, "button: [image]");
            See(phone, "== ChatCommandPage");
            See(phone, "button: Case 20-01-0001");
            See(phone, "item: donor: Donor details");
            See(phone, "item: help: List available commands");
            See(phone, "item: status: Case status summary");

            // The "No results" row selects nothing.
            Type(phone, "search \"Search daldaNex Commands\"", "zzzz");
            See(phone, "item: No results for zzzz");
            Tap(phone, "item: No results for zzzz");
            // After a moment the command page is still showing, so the "No results" row selected
            // nothing.
            Assert.StartsWith("== ChatCommandPage", phone.Run("wait 1"));

            // The results are drawn under the full list: only "status" is listed twice.
            Type(phone, "search \"Search daldaNex Commands\"", "stat");
            // Waits until the status row is listed twice: once in the full list and once as a
            // result.
            var screen = WaitForCount(phone, "item: status: Case status summary", 2);
            Assert.Equal(1, Count(screen, "item: donor:"));
            Assert.Equal(1, Count(screen, "item: help:"));
            // Taps the later status row, which is the search result, and that puts "/status" into
            // the editor.
            phone.Run($"tap {Last(phone, "item: status: Case status summary")}");
            See(phone, "editor \"Send a Message\": /status");

            phone.Run($"tap {SendButton(phone)}");
            See(phone, "| /status  (right)");
            See(phone, "item: dorvoTo - ", 10);
            // The hub answers the command as dorvoTo with the case summary.
            See(phone, "| Case 20-01-0001 | Donor: Martha Wayne | Referring organisation: Mercy General");

            phone.Run("back");
            See(phone, "item: " + Logistics);
            Tap(phone, "item: " + Logistics);
            See(phone, "| Van leaves at 9");
            // Logistics has no case, so only one image button, the send button, is shown.
            Assert.Equal(1, Count(phone.Screen(), "button: [image]"));
            Assert.Empty(phone.Crashes);
        }

        /// <summary>
        /// Messages are grouped under their local day, whether they are there when the room opens or arrive
        /// while it is open, and a day's group keeps later messages of that day.
        /// </summary>
        [Theory]
        [InlineData(-1)]
        [InlineData(1)]
        public void MessagesAreGroupedByTheirDay(int days)
        {
            DateTime seeded;
            lock (Hub)
                seeded = Room(Logistics).Messages[0].CreatedOn;
            // With -1 the other-day message exists before the room opens; with +1 it arrives while
            // the room is open.
            var when = seeded.AddDays(days);
            if (days < 0)
                lock (Hub)
                    Hub.NewMessage(Room(Logistics), Alice, "Another day", when);
            var phone = OpenRoom(Logistics);
            See(phone, "| Van leaves at 9");
            if (days > 0)
                lock (Hub)
                    Hub.NewMessage(Room(Logistics), Alice, "Another day", when);
            See(phone, "| Another day", 10);

            // Each day's header comes before that day's messages, the days in order.
            var seededDay = "label: " + Day(seeded.ToLocalTime());
            var other = "label: " + Day(when.ToLocalTime());
            var expected = days < 0
                ? new[] { other, "| Another day", seededDay, "| Van leaves at 9" }
                : new[] { seededDay, "| Van leaves at 9", other, "| Another day" };
            // Each screen line is mapped to the first expected string it contains, and lines with
            // none are dropped, so the order on screen can be compared. For -1 the order is: other
            // header, "Another day", seeded header, "Van leaves at 9".
            var shown = phone.Screen().Split('\n').Select(l => expected.FirstOrDefault(l.Contains)).Where(e => e != null);
            Assert.Equal(expected, shown);
            Assert.Empty(phone.Crashes);
        }

        /// <summary>
        /// A command shows "Processing..." until the hub answers; a send the hub refuses stays in the list as
        /// failed, and messages that come after it are still shown.
        /// </summary>
        [Fact]
        public void ACommandIsProcessingUntilAnsweredAndARefusedSendStaysFailedWithoutStoppingNewMessages()
        {
            var phone = OpenRoom(CaseRoom);
            Tap(phone, "button: [image]");
            See(phone, "item: status: Case status summary");
            Tap(phone, "item: status: Case status summary");
            See(phone, "editor \"Send a Message\": /status");
            // Holding the lock holds the hub's reply, so the command can be seen in its
            // "Processing..." state.
            lock (Hub)
            {
                phone.Run($"tap {SendButton(phone)}");
                See(phone, "| /status | Processing...  (right)");
            }
            // After the lock is released, the hub's case summary arrives.
            See(phone, "| Case 20-01-0001 | Donor: Martha Wayne");

            // The commands are known now; in a room without a case the hub refuses to run one.
            phone.Run("back");
            Tap(phone, "item: " + Logistics);
            See(phone, "| Van leaves at 9");
            Type(phone, "editor \"Send a Message\"", "/status");
            phone.Run($"tap {SendButton(phone)}");
            // In a room without a case the hub refuses the command, and the send is marked Failed.
            See(phone, "| /status | Failed  (right)");

            lock (Hub)
                Hub.PostMessage(Room(Logistics), Alice, "Van is ready");
            See(phone, "| Van is ready", 10);
            // A later message still arrives while the failed send stays listed.
            Assert.Contains("| /status | Failed  (right)", phone.Screen());
            Assert.Empty(phone.Crashes);
        }

        [Theory]
        [InlineData("Call me at 555-0100 or see https://example.org", "Phone 555-0100 @11; Url https://example.org @27")]
        [InlineData("Agenda on www.example.org/a?b=1.", "Url www.example.org/a?b=1 -> http://www.example.org/a?b=1 @10")]
        [InlineData("Dial +1 (555) 010-0100, then https://x.example/5550100123", "Phone +1 (555) 010-0100 @5; Url https://x.example/5550100123 @29")]
        [InlineData("OR at 14:00, room 1234567890123456", "")]
        public void LinkableLabelFindsWebAddressesAndPhoneNumbers(string text, string expected)
        {
            var label = new LinkableLabel { RawText = text };
            // GetText returns the raw text unchanged and gives the links separately.
            Assert.Equal(text, label.GetText(out List<LinkableLabelData> links));
            Assert.Equal(expected, string.Join("; ", links.Select(l =>
                $"{l.Type} {l.Text}{(l.Link == l.Text ? "" : " -> " + l.Link)} @{l.Start}")));
        }

        private Phone OpenRoom(string title)
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "item: " + title);
            Tap(phone, "item: " + title);
            // Waits for the room header and a label before returning, so the room's content has
            // loaded.
            See(phone, " Members");
            See(phone, "label: ");
            return phone;
        }

        /// <summary>
        /// Takes the first room with this title; callers hold lock (Hub) while using it.
        /// </summary>
        private Room Room(string title) => Hub.Rooms.First(r => r.Title == title);

        /// <summary>
        /// Weekday, month name and two-digit day in the current culture, as the day headers are
        /// shown.
        /// </summary>
        private static string Day(DateTime local) => local.ToString("dddd, MMMM dd");

        // The send button is the last image button; the command button (when shown) comes before it.
        private static int SendButton(Phone phone) => Last(phone, "button: [image]");

        /// <summary>
        /// Finds the last numbered screen line containing the text and returns its leading element
        /// number, for example 12 from "  12. button: [image]".
        /// </summary>
        private static int Last(Phone phone, string text)
        {
            var line = phone.Screen().Split('\n').Last(l => Regex.IsMatch(l, @"^\s*\d+\. ") && l.Contains(text));
            return int.Parse(Regex.Match(line, @"\d+").Value);
        }

        /// <summary>
        /// Counts screen lines containing the text, not occurrences.
        /// </summary>
        private static int Count(string screen, string text) => screen.Split('\n').Count(l => l.Contains(text));

        /// <summary>
        /// Polls every 100 ms for up to 15 s, then asserts the count so that a timeout fails with
        /// the real number, and returns a fresh screen.
        /// </summary>
        private static string WaitForCount(Phone phone, string text, int count)
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            while (Count(phone.Screen(), text) != count && DateTime.UtcNow < until)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(count, Count(phone.Screen(), text));
            return phone.Screen();
        }
    }
}
