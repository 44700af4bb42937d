/*
 * Drives a scripted phone through the Profile and About pages and checks the screen text it
 * prints, while a second class calls the delay-settings service directly. The UI tests log in,
 * then tap and type into numbered screen rows, and cross-check the shared hub's device list under
 * its lock. Helpers read a caption's value from the label on the line right after it, and wait by
 * polling. The rule tests point the device data folder at a new temporary directory, so every
 * Settings() instance made within one test reads and writes the same stored preferences.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using brataVik.Services;
using Device;
using Xamarin.Essentials;
using Xunit;

namespace brataVik.Tests
{
    public class ProfileAndAboutTests : AppTest
    {
        /// <summary>
        /// Matches the hub devices that BobsDevices counts, compared by UserId.
        /// </summary>
        private static readonly Guid Bob = Guid.Parse("b0b00000-0000-4000-8000-000000000002");

        [Fact]
        public void J21_LogOutAsksFirstThenUnregistersTheDeviceAndShowsLoginWithoutADialog()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "== RoomsPage");
            // The hub registration can lag behind the rooms page, so the count is polled for up to
            // 15 s instead of being read once.
            Assert.True(WaitUntil(() => BobsDevices() == 1), "the login did not register the device at the hub");
            phone.Run("menu");
            Tap(phone, "Profile");
            See(phone, "button: Log Out");

            // The first attempt is cancelled: the page must come back and the device must stay
            // registered.
            Tap(phone, "Log Out");
            See(phone, "!! alert \"Log Out\": Notifications will be disabled. / Are you sure you want to log out?");
            Tap(phone, "Cancel");
            See(phone, "== ProfilePage");
            Assert.Equal(1, BobsDevices());

            // The second attempt confirms with OK. Unregistering is polled, and the login page
            // must open with no further alert.
            Tap(phone, "Log Out");
            See(phone, "!! alert \"Log Out\"");
            Tap(phone, "OK");
            See(phone, "== LoginPage");
            Assert.True(WaitUntil(() => BobsDevices() == 0), "the device is still registered at the hub");
            Assert.DoesNotContain("!! alert", phone.Screen());
        }

        [Fact]
        public void J22_AboutShowsBuildAndCountsEditsTheDelaysAndOpensDiagnosticsLicencesAndLinks()
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "item: Logistics");
            Tap(phone, "Logistics");
            See(phone, "Van leaves at 9");
            phone.Run("menu");
            Tap(phone, "About");
            See(phone, "== AboutPage");
            // The message count is polled because the figures can fill in after the page shows; on
            // failure the whole screen is the message.
            Assert.True(WaitUntil(() => Value(phone, "Total Messages:") == "1"), phone.Screen());
            Assert.Equal("2", Value(phone, "Total Chat Rooms:"));
            // Only the start is checked: digits, a dot, digits, so 1.4 or 2.10.3 both pass.
            Assert.Matches(@"^\d+\.\d+", Value(phone, "Version:"));
            Assert.NotEqual("", Value(phone, "Last Built On:"));
            Assert.Equal("Development", Value(phone, "Environment:"));

            // Auto logout (no PIN): 1 is refused and the stored value comes back; 30 is saved.
            Tap(phone, "Edit");
            // The slider prints the stored value and its range; the range starts at 1 even though
            // saving 1 is refused.
            See(phone, "slider: 120 (1-120)");
            Type(phone, "slider:", "1");
            Tap(phone, "Save");
            See(phone, "!! alert \"Invalid Auto Logout Inactivity Time\": Value should be between 2 and 120.");
            Tap(phone, "OK");
            See(phone, "slider: 120 (1-120)");
            // After the refusal the caption still shows the stored 120, not the refused 1.
            Assert.Equal("120", Value(phone, "Auto Logout:"));
            Type(phone, "slider:", "30");
            Tap(phone, "Save");
            See(phone, "!! alert \"Attention\": Please re-login for the new auto logout inactivity time to take effect.");
            Tap(phone, "OK");
            Gone(phone, "slider:");
            Assert.Equal("30", Value(phone, "Auto Logout:"));

            // The PIN trigger must stay below the PIN auto logout (1440), which must stay above it.
            EditAndSave(phone, "PIN Trigger:", "10", "!! alert \"Attention\": Please re-login for the new pin inactivity time to take effect.");
            // Occurrence 1 picks the second "Auto Logout:" caption, the PIN one. Its refused 5
            // reverts the slider to the stored 1440.
            EditAndSave(phone, "Auto Logout:", 1, "5",
                "!! alert \"Invalid PIN Auto Logout Inactivity Time\": Value should be between 2 and 1440 and greater than 10.");
            See(phone, "slider: 1440 (1-1440)");
            Type(phone, "slider:", "15");
            Tap(phone, "Save");
            See(phone, "!! alert \"Attention\": Please re-login for the new PIN auto logout inactivity time to take effect.");
            Tap(phone, "OK");
            Gone(phone, "slider:");
            // Index 1 reads the value under the second "Auto Logout:" caption, the one just saved
            // as 15.
            Assert.Equal("15", Values(phone, "Auto Logout:")[1]);
            Assert.Equal("10", Value(phone, "PIN Trigger:"));

            Tap(phone, "Send Debug Info");
            See(phone, "-> mail: to=dev@example.org; subject=brataVik Debug Info;");
            // The mail line must carry the logged-in user's name as JSON and attach the database
            // file.
            Assert.Matches(@"-> mail: .*""UserName"": ""bob@opo.example"".*; attachments=brataVik\.db3", phone.Screen());
            Tap(phone, "End User License Agreement (EULA)");
            See(phone, "-> link: https://docs.example/app/eula");
            Tap(phone, "Privacy Policy");
            See(phone, "-> link: https://docs.example/app/privacy-policy");

            Tap(phone, "button: Licenses");
            See(phone, "== LicensesPage");
            See(phone, "item: Open Source Licenses");
            See(phone, "item: Xamarin.Forms - MIT License");
        }

        private int BobsDevices()
        {
            // Reads under the hub's lock, as every hub access in these tests does.
            lock (Hub)
                return Hub.Devices.Count(d => d.UserId == Bob);
        }

        /// <summary>
        /// Checks the condition, then sleeps 100 ms between checks until it holds or the deadline
        /// passes.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition, int seconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(100);
            // Re-evaluated after the loop, so a condition that turns true at the last moment still
            // counts as met.
            return condition();
        }

        /// <summary>The texts shown after each caption: the value label right below it.</summary>
        private static string[] Values(Phone phone, string caption)
        {
            // Screen rows look like "  7. label: Total Messages:", then "  8. label: 1". For that
            // caption the result is "1".
            var lines = phone.Screen().Split('\n');
            // The range stops one short of the end so lines[i + 1] always exists; a caption on the
            // last line yields nothing. If the next line is not a label, the failed match yields
            // "".
            return Enumerable.Range(0, lines.Length - 1)
                .Where(i => Regex.IsMatch(lines[i], @"^\s*\d+\. label: " + Regex.Escape(caption) + @"\s*$"))
                .Select(i => Regex.Match(lines[i + 1], @"^\s*\d+\. label: ?(.*?)\s*$").Groups[1].Value)
                .ToArray();
        }

        /// <summary>
        /// Null when the caption is absent, so asserts on it fail rather than throw.
        /// </summary>
        private static string Value(Phone phone, string caption) => Values(phone, caption).FirstOrDefault();

        /// <summary>
        /// Uses the first occurrence of the caption.
        /// </summary>
        private static void EditAndSave(Phone phone, string caption, string minutes, string alert) =>
            EditAndSave(phone, caption, 0, minutes, alert);

        /// <summary>Taps the Edit under the given occurrence of the caption, sets its slider and saves; answers the alert.</summary>
        private static void EditAndSave(Phone phone, string caption, int occurrence, string minutes, string alert)
        {
            var lines = phone.Screen().Split('\n');
            // ElementAt throws when the caption appears fewer than occurrence + 1 times.
            var row = lines.Select((l, i) => (l, i)).Where(x => Regex.IsMatch(x.l, @"^\s*\d+\. label: " + Regex.Escape(caption) + @"\s*$"))
                .ElementAt(occurrence).i;
            // Takes the first Edit button at or below the caption row, so the Edit must follow its
            // caption on the screen.
            var edit = lines.Skip(row).First(l => Regex.IsMatch(l, @"^\s*\d+\. button: Edit\s*$"));
            // The first digits in a row such as "  12. button: Edit" give its number, here "tap
            // 12".
            phone.Run($"tap {Regex.Match(edit, @"\d+").Value}");
            // Waits for the slider before typing into it.
            See(phone, "slider:");
            Type(phone, "slider:", minutes);
            Tap(phone, "Save");
            See(phone, alert);
            Tap(phone, "OK");
        }
    }

    /// <summary>
    /// The delay rules as the About page's view model uses them: the ranges, the cross-checks between the PIN
    /// trigger and the PIN auto logout, and the value a refused entry reverts to.
    /// </summary>
    public class ProfileAndAboutRuleTests
    {
        /// <summary>
        /// Each row gives the entered minutes, whether saving succeeds, and the value that ends up
        /// stored and returned; a refusal returns the stored 120.
        /// </summary>
        [Theory]
        [InlineData(1, false, 120)]     // below the minimum
        [InlineData(2, true, 2)]        // the minimum
        [InlineData(120, true, 120)]    // the maximum
        [InlineData(121, false, 120)]   // above the maximum
        public void AutoLogoutDelayTakesTwoToOneHundredTwentyMinutes(int minutes, bool success, int shown)
        {
            var result = Settings().SetAutoLogoutDelayTime(minutes);

            Assert.Equal((success, shown), (result.Success, result.Value));
            // A new service instance reads back the stored value, proving the result was
            // persisted.
            Assert.Equal(shown, Settings().Get().AutoLogoutDelay);
        }

        /// <summary>
        /// The trigger must be 2 to 120 and below the PIN auto logout. The row with 1440 and 121
        /// shows that the range limit applies even when the cross-check passes.
        /// </summary>
        [Theory]
        [InlineData(30, 2, true)]       // the minimum
        [InlineData(30, 1, false)]      // below the minimum
        [InlineData(1440, 121, false)]  // above the maximum, though below the PIN auto logout
        [InlineData(30, 29, true)]      // just below the PIN auto logout
        [InlineData(30, 30, false)]     // equal to the PIN auto logout
        public void PinTriggerDelayStaysWithinTwoToOneHundredTwentyAndBelowThePinAutoLogout(int pinAutoLogout, int minutes, bool success)
        {
            var settings = Settings();
            // The trigger is set to 2 before the PIN auto logout is raised, so that save passes
            // its "greater than trigger" check and a refused trigger reverts to 2.
            Assert.True(settings.SetPinTriggerDelayTime(2).Success);
            Assert.True(settings.SetPinAutoLogoutDelayTime(pinAutoLogout).Success);

            var result = settings.SetPinTriggerDelayTime(minutes);

            // For example, with 30 and 30 the save fails, so the result is (false, 2).
            Assert.Equal((success, success ? minutes : 2), (result.Success, result.Value));
            Assert.Equal(result.Value, settings.Get().PinTriggerDelay);
            Assert.Equal(pinAutoLogout, settings.Get().PinAutoLogoutDelay);
        }

        /// <summary>
        /// The PIN auto logout must be 2 to 1440 and greater than the trigger. It was never saved
        /// here, so a refusal reverts to 1440.
        /// </summary>
        [Theory]
        [InlineData(10, 1440, true)]    // the maximum
        [InlineData(10, 1441, false)]   // above the maximum
        [InlineData(10, 11, true)]      // just above the PIN trigger
        [InlineData(10, 10, false)]     // equal to the PIN trigger
        [InlineData(2, 1, false)]       // below the minimum
        public void PinAutoLogoutDelayStaysWithinTwoToOneDayAndAboveThePinTrigger(int pinTrigger, int minutes, bool success)
        {
            var settings = Settings();
            Assert.True(settings.SetPinTriggerDelayTime(pinTrigger).Success);

            var result = settings.SetPinAutoLogoutDelayTime(minutes);

            // For example, with a trigger of 10, entering 10 fails, giving (false, 1440).
            Assert.Equal((success, success ? minutes : 1440), (result.Success, result.Value));
            Assert.Equal(result.Value, settings.Get().PinAutoLogoutDelay);
            Assert.Equal(pinTrigger, settings.Get().PinTriggerDelay);
        }

        [Fact]
        public void ARefusedDelayRevertsToTheSavedValueNotTheDefault()
        {
            var settings = Settings();
            // Saving 30 first makes the stored value differ from the 120 a refusal would otherwise
            // show.
            Assert.True(settings.SetAutoLogoutDelayTime(30).Success);

            var result = settings.SetAutoLogoutDelayTime(1);

            Assert.Equal((false, 30), (result.Success, result.Value));
            Assert.Equal(30, Settings().Get().AutoLogoutDelay);
        }

        /// <summary>
        /// xUnit builds a new instance for each test case, so each InlineData row also gets its own
        /// folder.
        /// </summary>
        public ProfileAndAboutRuleTests()
        {
            // The settings are kept in the preferences of a fresh, empty data folder for each test.
            DeviceData.Folder = Path.Combine(Path.GetTempPath(), "bratavik-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Instances share state only through the stored preferences in the current data folder.
        /// </summary>
        private static ConfigurableAppSettingsService Settings() => new ConfigurableAppSettingsService();
    }
}
