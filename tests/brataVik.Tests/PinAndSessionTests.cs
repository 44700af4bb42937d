using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using brataVik.Services;
using Device;
using Hub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace brataVik.Tests
{
    /// <summary>
    /// J06-J08: setting up and entering the PIN, and the automatic logouts. The session delays are minutes
    /// (AutoLogoutDelay 120, PinTriggerDelay 120, PinAutoLogoutDelay 1440 by default), so instead of waiting the
    /// tests move the activity time the app itself stamps, Application.Properties["LastKnownAppActivityTime"]:
    /// in the data folder (PropertyStore.forms) while the app is quit, or in the running app while it is in the
    /// background; the app's own code then applies the delays, at the relaunch (App.OnInitialized) or at the resume
    /// (App.OnResume → SessionManager.LogoutForApiInactivityAsync, the same rule its idle timer applies).
    /// </summary>
    public class PinAndSessionTests : AppTest
    {
        private const string Pin = "123456";

        [Fact]
        public void J06_TwoMatchingPinsTurnTheSwitchOnMismatchesStartOverAndTurningItOffDeletesThePin()
        {
            var folder = NewDataFolder();
            var phone = LogIn("bob@opo.example", phone: StartPhone(folder));
            See(phone, "== RoomsPage");
            OpenProfile(phone);

            // Five mismatches go back to Profile, where the switch is off again.
            TapPinSwitch(phone);
            for (var attempt = 1; attempt <= 5; attempt++)
            {
                See(phone, "Enter your new PIN");
                Digits(phone, "111111");
                See(phone, "Verify your new PIN");
                Digits(phone, "222222");
                if (attempt < 5)
                    See(phone, "PIN does not match. Try again.");
            }
            See(phone, "== ProfilePage");
            See(phone, "switch: off");
            Assert.Null(StoredPin(folder));

            SetPin(phone);
            // The switch line is counted once the page has read the user back, which moves it down.
            See(phone, "bob@opo.example");
            See(phone, $"{Number(phone, "PIN Re-authentication") + 1}. switch: on");
            // Stored in the order typed (the digit stack is read newest-first).
            Assert.Equal(Pin, StoredPin(folder));

            TapPinSwitch(phone);
            See(phone, "switch: off");
            Assert.Null(StoredPin(folder));
        }

        [Theory]
        [InlineData("right")]
        [InlineData("wrong")]
        [InlineData("wrong across a relaunch")]
        [InlineData("cancel")]
        public void J07_ARelaunchWithinThePinDelayShowsTheKeypadTheRightPinUnlocksFiveWrongOrCancelLogOut(string entry)
        {
            var folder = NewDataFolder();
            var phone = LogInWithPin(folder);
            Quit(phone);

            phone = StartPhone(folder);
            See(phone, "== PinEntryPage");
            See(phone, "Enter PIN for");
            switch (entry)
            {
                case "right":
                    // Delete takes back the newest digit.
                    Digits(phone, "1239");
                    Tap(phone, "button: Delete");
                    Digits(phone, "456");
                    // As the code is written, a cold-start unlock lands on the host list when hosts are stored.
                    See(phone, "== SelectHostPage");
                    See(phone, "Mercy OPO (OPO)");
                    break;
                case "wrong":
                case "wrong across a relaunch":
                    for (var attempt = 1; attempt <= 5; attempt++)
                    {
                        // A relaunch before the last try keeps the failures counted.
                        if (attempt == 5 && entry != "wrong")
                        {
                            Quit(phone);
                            phone = StartPhone(folder);
                        }
                        See(phone, "== PinEntryPage");
                        Digits(phone, "000000");
                    }
                    See(phone, "== LoginPage");
                    See(phone, "!! alert \"You have been logged out\": Invalid pin entered. Please sign in with a password.");
                    break;
                case "cancel":
                    Tap(phone, "button: Cancel");
                    See(phone, "== LoginPage");
                    See(phone, "!! alert \"You have been logged out\": PIN Authentication is cancelled. Please sign in with a password.");
                    break;
            }
        }

        [Fact]
        public void J07_ARelaunchPastThePinAutoLogoutDelayStartsOver()
        {
            var folder = NewDataFolder();
            var phone = LogInWithPin(folder);
            Quit(phone);

            MoveStoredActivityTime(folder, TimeSpan.FromMinutes(1441));
            phone = StartPhone(folder);
            See(phone, "== CarouselPage");
        }

        /// <summary>
        /// Away longer than a delay: the app is put in the background, its activity time moved back, and resumed.
        /// </summary>
        [Theory]
        [InlineData(false, 119, "== RoomsPage")]
        [InlineData(false, 121, "== LoginPage")]
        [InlineData(true, 121, "== PinEntryPage")]
        [InlineData(true, 1441, "== LoginPage")]
        public void J08_InactivityPastTheDelayLocksOrLogsOut(bool withPin, int minutesAway, string expected)
        {
            var folder = NewDataFolder();
            var phone = withPin ? LogInWithPin(folder) : LogIn("bob@opo.example", phone: StartPhone(folder));
            var page = withPin ? "== ProfilePage" : "== RoomsPage";
            See(phone, page);

            phone.Run("pause");
            MoveActivityTime(phone, TimeSpan.FromMinutes(minutesAway));
            phone.Run("resume");
            // The resume's check runs after the database maintenance; a page that stays must stay past it.
            phone.Run("wait 2");

            See(phone, expected);
            Assert.DoesNotContain("!! alert", phone.Run("screen"));
            if (expected == "== PinEntryPage")
            {
                // The prompt is modal over the locked page, and the PIN returns to it.
                Digits(phone, Pin);
                See(phone, page);
            }
        }

        /// <summary>
        /// A hub restarted under the app knows no token: the next call (the rooms poll, every 15 s) logs out, and a
        /// PIN does not turn the forced logout into a PIN prompt.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task J08_AHubRestartedUnderTheAppLogsOutWithNoDialog(bool withPin)
        {
            var folder = NewDataFolder();
            var phone = withPin ? LogInWithPin(folder) : LogIn("bob@opo.example", phone: StartPhone(folder));
            if (withPin)
            {
                phone.Run("menu");
                Tap(phone, "button: Rooms");
            }
            See(phone, "== RoomsPage");

            await RestartHub();

            See(phone, "== LoginPage", 30);
            Assert.DoesNotContain("!! alert", phone.Run("screen"));
        }

        [Theory]
        [InlineData("AutoLogoutDelay", 1, false, 120)]
        [InlineData("AutoLogoutDelay", 2, true, 2)]
        [InlineData("AutoLogoutDelay", 121, false, 120)]
        [InlineData("PinTriggerDelay", 120, true, 120)]
        [InlineData("PinTriggerDelay", 121, false, 120)]
        [InlineData("PinAutoLogoutDelay", 120, false, 1440)]
        [InlineData("PinAutoLogoutDelay", 1441, false, 1440)]
        [InlineData("PinAutoLogoutDelay", 121, true, 121)]
        public void DelaysKeepTheirLimits(string delay, int minutes, bool success, int value)
        {
            DeviceData.Folder = NewDataFolder();
            var service = new ConfigurableAppSettingsService();

            var result = delay switch
            {
                "AutoLogoutDelay" => service.SetAutoLogoutDelayTime(minutes),
                "PinTriggerDelay" => service.SetPinTriggerDelayTime(minutes),
                _ => service.SetPinAutoLogoutDelayTime(minutes)
            };

            Assert.Equal((success, value), (result.Success, result.Value));
            // What was accepted is kept (a new service reads it back); what was refused leaves the stored value.
            var settings = new ConfigurableAppSettingsService().Get();
            Assert.Equal(value, (int)settings.GetType().GetProperty(delay).GetValue(settings));
        }

        [Fact]
        public void ThePinTriggerDelayStaysBelowThePinAutoLogoutDelay()
        {
            DeviceData.Folder = NewDataFolder();
            var service = new ConfigurableAppSettingsService();

            Assert.True(service.SetPinTriggerDelayTime(5).Success);
            Assert.True(service.SetPinAutoLogoutDelayTime(10).Success);
            Assert.False(service.SetPinTriggerDelayTime(10).Success);
            Assert.True(service.SetPinTriggerDelayTime(9).Success);
            Assert.False(service.SetPinAutoLogoutDelayTime(9).Success);
        }

        private Phone LogInWithPin(string folder)
        {
            var phone = LogIn("bob@opo.example", phone: StartPhone(folder));
            See(phone, "== RoomsPage");
            OpenProfile(phone);
            SetPin(phone);
            return phone;
        }

        // Turns the switch on with two matching PINs, back to Profile.
        private static void SetPin(Phone phone)
        {
            TapPinSwitch(phone);
            See(phone, "Enter your new PIN");
            Digits(phone, Pin);
            See(phone, "Verify your new PIN");
            Digits(phone, Pin);
            See(phone, "== ProfilePage");
        }

        private static void OpenProfile(Phone phone)
        {
            phone.Run("menu");
            Tap(phone, "button: Profile");
            See(phone, "PIN Re-authentication");
        }

        // The switch is the element after its label.
        private static void TapPinSwitch(Phone phone)
        {
            // Each time the page appears it reads the user and then the switches' stored states back: a tap
            // before that is undone, and the user's lines move the switch down.
            See(phone, "bob@opo.example");
            phone.Run("wait 1");
            phone.Run($"tap {Number(phone, "PIN Re-authentication") + 1}");
        }

        private static void Digits(Phone phone, string digits)
        {
            foreach (var digit in digits)
                Tap(phone, $"button: {digit}");
        }

        private static string StoredPin(string folder) =>
            (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "secure_storage.json")))["user_pin"];

        /// <summary>
        /// Moves the activity time the app saved in its data folder (the phone stores Application.Properties in
        /// PropertyStore.forms) back by <paramref name="by"/>; the app must not be running.
        /// </summary>
        private static void MoveStoredActivityTime(string folder, TimeSpan by)
        {
            var path = Path.Combine(folder, "PropertyStore.forms");
            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
            Dictionary<string, object> properties;
            using (var stream = File.OpenRead(path))
                properties = (Dictionary<string, object>)serializer.ReadObject(stream);
            properties["LastKnownAppActivityTime"] = DateTime.Now - by;
            using (var stream = File.Create(path))
                serializer.WriteObject(stream, properties);
        }

        /// <summary>
        /// Moves the running app's activity time (its Application.Properties, which the phone loads only at launch)
        /// back by <paramref name="by"/>, on the phone's main thread.
        /// </summary>
        private static void MoveActivityTime(Phone phone, TimeSpan by)
        {
            var engine = typeof(Phone).GetField("_engine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(phone);
            var context = AssemblyLoadContext.GetLoadContext(engine.GetType().Assembly);
            Type Find(string assembly, string type) => context.Assemblies.First(a => a.GetName().Name == assembly).GetType(type, true);
            var application = Find("Xamarin.Forms.Core", "Xamarin.Forms.Application");
            var mainLooper = Find("Mono.Android", "Xamarin.Forms.Platform.Android.MainLooper");

            Action move = () =>
            {
                var current = application.GetProperty("Current").GetValue(null);
                var properties = (IDictionary<string, object>)application.GetProperty("Properties").GetValue(current);
                properties["LastKnownAppActivityTime"] = DateTime.Now - by;
            };
            mainLooper.GetMethod("Invoke", new[] { typeof(Action) }).Invoke(null, new object[] { move });
        }
    }
}
