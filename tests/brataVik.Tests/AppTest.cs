using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Device;
using Hub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The app keeps one hub address and the phones share the machine's port: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace brataVik.Tests
{
    /// <summary>
    /// Each test gets a fresh hub stand-in on the address the app's settings name, and phones started through
    /// MainActivity with fresh data folders; it acts as a user does, by the text on the screen.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        protected const string Password = "Passw0rd!";
        private readonly List<Phone> _phones = new List<Phone>();
        private WebApplication _hubApp;
        protected HubState Hub { get; private set; }

        public async Task InitializeAsync()
        {
            _hubApp = Program.Build(Array.Empty<string>());
            await _hubApp.StartAsync();
            Hub = _hubApp.Services.GetRequiredService<HubState>();
        }

        /// <summary>Replaces the hub with a fresh one on the same address: the seed again, no tokens.</summary>
        protected async Task RestartHub()
        {
            await _hubApp.StopAsync();
            await _hubApp.DisposeAsync();
            await InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            foreach (var phone in _phones)
                phone.Dispose();
            await _hubApp.StopAsync();
            await _hubApp.DisposeAsync();
        }

        /// <summary>Stops the hub stand-in, as when the phone has no way to reach it.</summary>
        protected Task StopHub() => _hubApp.StopAsync();

        protected static string NewDataFolder() =>
            Path.Combine(Path.GetTempPath(), "bratavik-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Launches the app on a phone; the same folder again is a relaunch.</summary>
        protected Phone StartPhone(string dataFolder = null)
        {
            var phone = new Phone(dataFolder ?? NewDataFolder());
            _phones.Add(phone);
            phone.Start();
            return phone;
        }

        /// <summary>Quits the app, as swiping it away does.</summary>
        protected void Quit(Phone phone)
        {
            _phones.Remove(phone);
            phone.Dispose();
        }

        /// <summary>From the carousel to the page a login lands on.</summary>
        protected Phone LogIn(string email, string password = Password, Phone phone = null)
        {
            phone ??= StartPhone();
            if (phone.Screen().Contains("Get Started"))
                Tap(phone, "Get Started");
            See(phone, "LOG IN");
            Type(phone, "entry \"Email\"", email);
            Type(phone, "entry \"Password\"", password);
            Tap(phone, "LOG IN");
            return phone;
        }

        protected static void See(Phone phone, string text, int seconds = 15) =>
            Assert.True(phone.WaitFor(text, TimeSpan.FromSeconds(seconds)), $"'{text}' is not on the screen:\n{phone.Screen()}");

        protected static void Gone(Phone phone, string text, int seconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (phone.Screen().Contains(text) && DateTime.UtcNow < until)
                System.Threading.Thread.Sleep(100);
            Assert.DoesNotContain(text, phone.Screen());
        }

        /// <summary>The number of the first element whose line holds the text.</summary>
        protected static int Number(Phone phone, string text)
        {
            var line = phone.Screen().Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"^\s*\d+\. ") && l.Contains(text));
            Assert.True(line != null, $"no element '{text}' on the screen:\n{phone.Screen()}");
            return int.Parse(Regex.Match(line, @"\d+").Value);
        }

        protected static string Tap(Phone phone, string text) => phone.Run($"tap {Number(phone, text)}");

        protected static string Type(Phone phone, string element, string text) => phone.Run($"type {Number(phone, element)} {text}");

        protected static string Pick(Phone phone, string element, string choice) => phone.Run($"pick {Number(phone, element)} {choice}");

        /// <summary>The last line the hub printed that holds the text (a code it "e-mailed", a push it sent).</summary>
        protected string Printed(string text)
        {
            lock (Hub)
                return Hub.Printed.LastOrDefault(l => l.Contains(text));
        }
    }
}
