/*
 * Tests login, registration by invitation, resending a code and resetting a password at two
 * levels. LoginTests drives the simulated phone end to end against the in-process hub. It changes
 * hub state under lock (Hub) to cause each outcome: a raised minimum version, cleared tokens,
 * removed hosts, a hub that throws, or a stopped hub. It reads the codes the hub prints through
 * Printed. LoginRuleTests builds the app's classes directly: HubEndpointService gets chosen
 * settings and a stored country, and the login and registration view models get DispatchProxy
 * fakes, so that only their validation commands are exercised.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using brataVik.Models;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.ViewModels.RegistrationLogin;
using Microsoft.Extensions.Options;
using Xamarin.Essentials;
using Xunit;

namespace brataVik.Tests
{
    /// <summary>J02–J05: log in, register by invitation, resend an expired code, reset a forgotten password.</summary>
    public class LoginTests : AppTest
    {
        [Theory]
        [InlineData("bob@opo.example", "== RoomsPage")]
        [InlineData("alice@opo.example", "== SelectHostPage")]
        [InlineData("carol@opo.example", "== NoAccessPage")]
        public void J02_LogInLandsByTheNumberOfHosts(string email, string page)
        {
            // Landing page by host count: Bob has one host (rooms), Alice several (host picker)
            // and Carol none (no-access page).
            var phone = LogIn(email);
            See(phone, page);
            if (email.StartsWith("bob"))
            {
                See(phone, "Case 20-01-0001");
                phone.Run("menu");
                See(phone, "Mercy OPO (OPO)");
            }
            else if (email.StartsWith("alice"))
            {
                See(phone, "Adv. Health North (TC)");
                See(phone, "Mercy OPO (OPO)");
            }
            else
            {
                See(phone, "You currently do not have access to any dorvoTo App Environment.");
                Tap(phone, "CLOSE");
                Gone(phone, "== NoAccessPage");
                // Closing the no-access page returns to login.
                See(phone, "== LoginPage");
            }
        }

        [Fact]
        public void J02_AWrongPasswordStaysOnLoginWithTheHubsError()
        {
            // The hub's own error text is shown and the user stays on login.
            var phone = LogIn("bob@opo.example", "Wr0ngPassword");
            See(phone, "Invalid username or password.");
            See(phone, "== LoginPage");
        }

        [Fact]
        public void J02_AMalformedUsernameIsRefusedWithoutARequest()
        {
            // A fresh data folder, so a preferences file at the end can only come from this run.
            var folder = NewDataFolder();
            var phone = LogIn("bob", phone: StartPhone(folder));
            See(phone, "Username format is incorrect.");
            // No "Loading" shows that no request was started for the malformed name.
            Assert.DoesNotContain("Loading", phone.Screen());
            // The country is stored just before the request is sent; it never was.
            var preferences = Path.Combine(folder, "preferences.json");
            // Passes whether the preferences file was never written or was written without a
            // country.
            Assert.False(File.Exists(preferences) && File.ReadAllText(preferences).Contains("country"));
        }

        [Fact]
        public void J02_AVersionBelowTheHubsMinimumGivesTheUpdatePrompt()
        {
            // A minimum version above the app's makes the hub ask for an update at login.
            lock (Hub)
                Hub.MinimumVersion = "99.0";
            var phone = LogIn("bob@opo.example");
            See(phone, "New Version is Available");
            Tap(phone, "Cancel");
            See(phone, "== LoginPage");
        }

        [Fact]
        public void J03_RegisterByInvitationThenLogIn()
        {
            var phone = StartPhone();
            Tap(phone, "Get Started");
            Tap(phone, "REGISTER");
            See(phone, "== PreRegistrationPage");
            Type(phone, "entry \"Email\"", "zed@opo.example");
            Tap(phone, "SUBMIT");
            // Zed has no invitation, so the page stays with the hub's message.
            See(phone, "No pending invitation was found for this email address.");

            Type(phone, "entry \"Email\"", "dana@opo.example");
            Tap(phone, "SUBMIT");
            See(phone, "== VerificationCodePage");
            Type(phone, "entry \"Verification Code\"", "0000");
            Tap(phone, "SUBMIT");
            See(phone, "Invalid verification code.");
            // The rejected code is cleared from the entry.
            Assert.DoesNotContain("0000", phone.Screen());

            // The seeded hub accepts this code for Dana's invitation.
            Type(phone, "entry \"Verification Code\"", "2468");
            Tap(phone, "SUBMIT");
            See(phone, "== RegistrationPage");
            See(phone, "dana@opo.example");
            See(phone, "United States");
            Type(phone, "entry \"First Name\"", "Dana");
            Type(phone, "entry \"Last Name\"", "Diaz");
            Type(phone, "entry \"Password\"", Password);
            Type(phone, "entry \"Verify Password\"", "Passw0rd?");
            Tap(phone, "SUBMIT");
            See(phone, "Passwords must match.");
            // The mismatch stops the submit before anything reaches the hub, so no user exists
            // yet.
            lock (Hub)
                Assert.Null(Hub.FindUser("dana@opo.example"));

            Type(phone, "entry \"Verify Password\"", Password);
            Tap(phone, "SUBMIT");
            See(phone, "Registration Complete");
            lock (Hub)
            {
                Assert.Equal("Dana Diaz", Hub.FindUser("dana@opo.example").Name);
                // Registering creates the user with the joined name and marks the invitation as
                // used.
                Assert.True(Hub.Invitations.Single(i => i.Email == "dana@opo.example").Used);
            }

            Tap(phone, "LOGIN");
            LogIn("dana@opo.example", phone: phone);
            // Dana was invited to no room, so she has no host yet.
            See(phone, "== NoAccessPage");
        }

        [Fact]
        public void J04_AnExpiredCodeIsResentAndThenCompletesTheRegistration()
        {
            var phone = StartPhone();
            Tap(phone, "Get Started");
            Tap(phone, "REGISTER");
            Type(phone, "entry \"Email\"", "erin@opo.example");
            Tap(phone, "SUBMIT");
            // Resend starts disabled.
            See(phone, "RESEND VERIFICATION CODE (disabled)");
            Type(phone, "entry \"Verification Code\"", "1357");
            Tap(phone, "SUBMIT");
            // Erin's seeded code has already expired, and that error enables resend.
            See(phone, "This verification code has expired.");
            Gone(phone, "(disabled)");

            Tap(phone, "RESEND VERIFICATION CODE");
            See(phone, "Verification code was sent.");
            Tap(phone, "button: OK");
            // The resent code is taken as the last word of the line the hub printed for Erin, and
            // it must differ from the expired one.
            var code = Printed("invitation code for erin@opo.example").Split(' ').Last();
            Assert.NotEqual("1357", code);
            Type(phone, "entry \"Verification Code\"", code);
            Tap(phone, "SUBMIT");
            See(phone, "== RegistrationPage");
            Type(phone, "entry \"First Name\"", "Erin");
            Type(phone, "entry \"Last Name\"", "Evans");
            Type(phone, "entry \"Password\"", Password);
            Type(phone, "entry \"Verify Password\"", Password);
            Tap(phone, "SUBMIT");
            See(phone, "Registration Complete");
            lock (Hub)
                Assert.NotNull(Hub.FindUser("erin@opo.example"));
        }

        [Fact]
        public async Task J05_AResetRequestWithoutTheHubShowsTheErrorAndStays()
        {
            var phone = StartPhone();
            Tap(phone, "Get Started");
            Tap(phone, "FORGOT PASSWORD?");
            Type(phone, "entry \"Email\"", "bob@opo.example");
            // With the hub stopped, the submit fails and shows the generic error alert.
            await StopHub();
            Tap(phone, "SUBMIT");
            See(phone, "!! alert \"Error\": An error has occurred.");
            // The page name is the first screen line, so the user is still on the reset request
            // page.
            Assert.StartsWith("== ForgotPasswordPage", phone.Screen());
        }

        [Fact]
        public void J05_ResetAForgottenPasswordAfterAnExpiredCodeThenLogIn()
        {
            var phone = StartPhone();
            Tap(phone, "Get Started");
            Tap(phone, "FORGOT PASSWORD?");
            Type(phone, "entry \"Email\"", "bob@opo.example");
            Tap(phone, "SUBMIT");
            See(phone, "Check Your Email");
            Tap(phone, "Enter Verification Code");
            See(phone, "== VerificationCodePage");

            // The first code has run out by the time it is entered.
            var expired = Printed("reset code for bob@opo.example").Split(' ').Last();
            // Every pending reset code is made to expire a minute ago, so the printed code is
            // stale when it is entered.
            lock (Hub)
                Hub.ResetCodes.ForEach(r => r.ExpiresAt = DateTime.UtcNow.AddMinutes(-1));
            Type(phone, "entry \"Verification Code\"", expired);
            Tap(phone, "SUBMIT");
            See(phone, "Verification Code Expired.");
            Tap(phone, "RESEND VERIFICATION CODE");
            See(phone, "Verification code was sent.");
            Tap(phone, "button: OK");

            // The resent code is read from the hub's printed line in the same way.
            var code = Printed("reset code for bob@opo.example").Split(' ').Last();
            Type(phone, "entry \"Verification Code\"", code);
            Tap(phone, "SUBMIT");
            See(phone, "== ResetPasswordPage");
            Type(phone, "entry \"Password\"", "N3wPassw0rd");
            Type(phone, "entry \"Verify Password\"", "N3wPassw0rd");
            Tap(phone, "SUBMIT");
            See(phone, "Password Reset");

            Tap(phone, "LOGIN");
            LogIn("bob@opo.example", Password, phone);
            // The old password stops working after the reset, and the new one then logs in.
            See(phone, "Invalid username or password.");
            LogIn("bob@opo.example", "N3wPassw0rd", phone);
            See(phone, "== RoomsPage");
        }

        // ---- HubClient: what a hub reply does to the session ----

        [Theory]
        [InlineData("token")]
        [InlineData("access")]
        [InlineData("version")]
        public void HubClient_ARejectedCallLogsOut(string rejection)
        {
            var phone = LogIn("bob@opo.example");
            See(phone, "Logistics");
            // Each row breaks the session in one way on the hub. Clearing tokens gives 401,
            // clearing Bob's hosts gives AccessDenied, and raising the version gives ForceUpdate.
            lock (Hub)
            {
                var bob = Hub.FindUser("bob@opo.example");
                if (rejection == "token")
                    Hub.Tokens.Clear();                  // 401
                else if (rejection == "access")
                    bob.Hosts.Clear();                   // AccessDenied
                else
                    Hub.MinimumVersion = "99.0";         // ForceUpdate
            }
            // Opening a room makes the hub call that gets rejected.
            Tap(phone, "Logistics");
            See(phone, "== LoginPage");
            if (rejection == "token")
            {
                // A dead token logs out without a reason to show.
                Assert.DoesNotContain("!! alert", phone.Screen());
            }
            else if (rejection == "access")
            {
                See(phone, "You have been logged out");
                // Access removal says why the user was logged out and names the host.
                See(phone, "Your access to Mercy OPO has been removed.");
            }
            else
            {
                // The version rejection ends on login with the update prompt.
                See(phone, "New Version is Available");
            }
        }

        [Fact]
        public void HubClient_AFailingHubGivesTheGenericError()
        {
            lock (Hub)
                Hub.Hosts = null;                         // the hub throws while answering: HTTP 500
            var phone = LogIn("bob@opo.example");
            See(phone, "An error has occurred.");
            // A hub that throws while answering leaves login with the generic message.
            See(phone, "== LoginPage");
        }

    }

    /// <summary>The rules J02–J05 rest on, through the app's classes.</summary>
    public class LoginRuleTests
    {
        /// <summary>
        /// Every registration row enters this password; the rows differ only in the other fields.
        /// </summary>
        private const string Password = "Passw0rd!";

        // ---- HubEndpointService: which hub a request goes to ----

        [Theory]
        [InlineData("Development", "Can", "android")]
        [InlineData("Qa", "US", "us")]
        [InlineData("Qa", "Can", "canada")]
        [InlineData("Qa", null, null)]
        public void HubEndpointService_ChoosesByEnvironmentAndCountry(string environment, string country, string endpoint)
        {
            // Gives each row its own new device-data folder before the country is stored, so no
            // row sees another row's country.
            DeviceData.Folder = Path.Combine(Path.GetTempPath(), "bratavik-tests", Guid.NewGuid().ToString("N"));
            Preferences.Set("country", country);
            var service = new HubEndpointService(Options.Create(new AppSettings
            {
                Environment = environment,
                HubEndpointForAndroid = "android",
                HubEndpointForIos = "ios",
                HubEndpointUs = "us",
                HubEndpointCanada = "canada",
            }));

            // In the Development row the platform endpoint is expected even with a Canadian
            // country; in Qa the country chooses between the US and Canada endpoints, and without
            // a country GetHubEndpoint throws.
            if (endpoint == null)
                Assert.Throws<InvalidOperationException>(() => service.GetHubEndpoint());
            else
                Assert.Equal(endpoint, service.GetHubEndpoint());
        }

        // ---- Validation: the rules and messages of the login and registration pages ----

        [Theory]
        [InlineData("", "Username cannot be blank.")]
        [InlineData("bob", "Username format is incorrect.")]
        [InlineData("bob@opo.example", null)]
        public void Validation_LoginUsername(string username, string message)
        {
            // The services are fakes that return null, and SessionManager is created with
            // GetUninitializedObject, which skips its constructor; the validation commands run
            // without needing any of them.
            var viewModel = new LoginPageViewModel(Fake<IAppNavigationService>(), Fake<IAuthenticationService>(), Fake<ITargetHostEnvironmentService>(),
                Fake<IChatCommandService>(), Fake<INotificationRegistrationService>(), Fake<IDialogService>(), Fake<ISecureStorageService>(),
                Fake<IDownloadService>(), Fake<IFlyoutMenuService>(), Fake<IPushNotificationActionService>(),
                (SessionManager)RuntimeHelpers.GetUninitializedObject(typeof(SessionManager)));
            viewModel.Username.Value = username;
            // Password and Country are left empty, so each row also gets their "required"
            // messages.
            viewModel.ValidateUsernameCommand.Execute(null);
            viewModel.ValidatePasswordCommand.Execute(null);
            viewModel.ValidateCountryCommand.Execute(null);

            // FirstOrDefault gives null when the name is valid, which matches the null row.
            Assert.Equal(message, viewModel.Username.Errors.FirstOrDefault());
            Assert.Equal("Password is required.", viewModel.Password.Errors.Single());
            Assert.Equal("Country is required.", viewModel.Country.Errors.Single());
        }

        [Theory]
        [InlineData("Dana", "Diaz", "Passw0rd!", null)]
        [InlineData("Danaaaaaaaaaaaaaaaaaa", "Diaz", "Passw0rd!", "First Name must be '20' characters or less.")]
        [InlineData("Dana", "Diazzzzzzzzzzzzzzzzzzzzzzzzzzzz", "Passw0rd!", "Last Name must be '30' characters or less.")]
        [InlineData("Dana", "Diaz", "Passw0rd?", "Passwords must match.")]
        public void Validation_Registration(string firstName, string lastName, string verifyPassword, string message)
        {
            var viewModel = new RegistrationPageViewModel(Fake<IAppNavigationService>(), Fake<IContactService>(), Fake<IDialogService>(), Fake<IRegistrationService>());
            viewModel.FirstName.Value = firstName;
            viewModel.LastName.Value = lastName;
            viewModel.Password.Value = Password;
            viewModel.VerifyPassword.Value = verifyPassword;
            viewModel.ValidateFirstNameCommand.Execute(null);
            viewModel.ValidateLastNameCommand.Execute(null);
            viewModel.ValidatePasswordCommand.Execute(null);
            viewModel.ValidateVerifyPasswordCommand.Execute(null);

            var errors = new[] { viewModel.FirstName, viewModel.LastName, viewModel.Password, viewModel.VerifyPassword }.SelectMany(v => v.Errors).ToList();
            // Across all four fields there is either no error or exactly the one in the row.
            Assert.Equal(message == null ? Array.Empty<string>() : new[] { message }, errors);
        }

        /// <summary>A service that is never called: every member returns null.</summary>
        private static T Fake<T>() => DispatchProxy.Create<T, NullProxy>();

        /// <summary>
        /// Every call on a fake lands in Invoke.
        /// </summary>
        public class NullProxy : DispatchProxy
        {
            /// <summary>
            /// Returns null for every method, whatever it would return.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }
    }
}
