/*
 * Boots the Prism app on a DryIoc-backed container, registers its services and pages, and picks
 * the first page on launch. The static constructor initializes the shared container extension and
 * CreateContainerExtension returns it, so Prism registers into that same instance. Settings come
 * from embedded JSON: a base file, overlaid by the file for the environment that the base file
 * names. They are added to a service collection along with logging and an HTTP client with retry
 * and circuit-breaker policies. On launch, a stored activity time and the session manager decide
 * between a PIN prompt over the rooms or host page and a fresh carousel. Sleep and resume save the
 * session state, run database maintenance, check for inactivity and, on iOS, notify the lifecycle
 * service.
 */
using DryIoc;
using Essential;
using Essential.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Polly;
using Prism;
using Prism.Common;
using Prism.DryIoc;
using Prism.Ioc;
using Serilog;
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brataVik.Constants;
using brataVik.Helpers;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Views;
using brataVik.Views.CreateChat;
using brataVik.Views.EditChat;
using brataVik.Views.Messages;
using brataVik.Views.RegistrationLogin;
using CarouselPage = brataVik.Views.RegistrationLogin.CarouselPage;

namespace brataVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Filled on first use by the property below, so the service is not looked up until OnSleep
        /// or OnResume needs it on iOS.
        /// </summary>
        private IAppLifecycleService _appLifecycleService;
        private IAppLifecycleService AppLifecycleService
        {
            get
            {
                return
                    _appLifecycleService ?? (_appLifecycleService = GetService.Resolve<IAppLifecycleService>());
            }
        }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// A static constructor runs before the first instance is built, so the container extension
        /// already exists when Prism's base constructor asks CreateContainerExtension for it.
        /// </summary>
        static App()
        {
            // Run this static constructor as soon as the application loads
            PrismContainerExtension.Init();
            // Records the running version and build at startup, so Xamarin.Essentials
            // version-history queries elsewhere have data.
            VersionTracking.Track();
        }

        /// <summary>
        /// Prism does not await this async void override, so an exception thrown after an await is
        /// not seen by the caller. Example: with PinAutoLogoutDelay = 5, a last activity 3 minutes
        /// ago goes to the rooms or host page with the PIN page on top, and one 7 minutes ago goes
        /// to the carousel.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            var sessionManager = GetService.Resolve<SessionManager>();
            var appSettingsService = GetService.Resolve<IConfigurableAppSettingsService>();
            var configurableAppSettings = appSettingsService.Get();
            var appNavigationService = GetService.Resolve<IAppNavigationService>();

            // False when the activity time was never saved, for example on a first run, and that
            // case alone leads straight to the carousel.
            var isInSessionProps = Current.Properties.TryGetValue(AppConstants.ApplicationProperties.LastKnownAppActivityTime, out var lastKnownAppActivity);
            // A missing or non-DateTime value becomes MinValue, which fails the "> MinValue" test
            // below and so starts a new session.
            var lastKnownAppActivityTime = lastKnownAppActivity as DateTime? ?? DateTime.MinValue;

            if (isInSessionProps)
            {
                // Only asked when an activity time exists, so a first run never queries the PIN
                // state.
                isInSessionProps = await sessionManager.IsPinLoginValidAsync();
            }

            if (isInSessionProps)
            {
                // session is not expired as a whole
                int delay = configurableAppSettings.PinAutoLogoutDelay;

                if ((lastKnownAppActivityTime > DateTime.MinValue) && DateTime.Now.Subtract(lastKnownAppActivityTime) < TimeSpan.FromMinutes(delay))
                {
                    // in delay period
                    var targetHostAsJson = await GetService.Resolve<ISecureStorageService>().Get(AppConstants.SecureStorage.TargetHost);

                    // No stored target host means no host has been chosen yet, so the host picker
                    // becomes the root instead of the rooms list.
                    if (string.IsNullOrEmpty(targetHostAsJson))
                    {
                        await appNavigationService.ResetStackAndNavigateToAsync<SelectHostPage>();
                    }
                    else
                    {
                        await appNavigationService.ResetStackAndNavigateToAsync<RoomsPage>();
                    }

                    // Pushed after the stack reset, so the PIN page sits above whichever root page
                    // was just chosen.
                    await appNavigationService.NavigateToAsync<PinEntryPage>();

                }
                else
                {
                    //begin new session
                    await appNavigationService.ResetStackAndNavigateToAsync<CarouselPage>();
                }
            }
            else
            {
                //start new session
                await appNavigationService.ResetStackAndNavigateToAsync<CarouselPage>();
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
            // One call starts both the Analytics and Crashes modules; the key string holds a
            // segment per platform, and App Center uses the one for the running platform.
            Microsoft.AppCenter.AppCenter.Start(
                "android={android-app-secret};" +
                "ios={ios-app-secret};",
                typeof(Analytics), typeof(Crashes));
        }

        /// <summary>
        /// Hands Prism the same container the static constructor initialized, so registrations made
        /// through PrismContainerExtension.Current and through containerRegistry end up in one
        /// place.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension()
        {
            return PrismContainerExtension.Current;
        }

        /// <summary>
        /// LoadAdditionalServices runs first so the options, logging and HTTP client registrations
        /// exist before the services registered below are resolved.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // AppSettings options, logging and the "hub" HTTP client come from a service collection.
            LoadAdditionalServices();

            // The logger is created once here, and every resolution receives that same instance.
            containerRegistry.RegisterInstance(LoggingHelper.Log());
            containerRegistry.RegisterInstance(new Newtonsoft.Json.JsonSerializer());
            containerRegistry.RegisterSingleton<IXamarinEssentials, XamarinEssentials>();
            containerRegistry.RegisterSingleton<HubClient>();
            // Open-generic mapping: any IGenericRepository<T> resolves to GenericRepository<T>,
            // and because it is not a singleton, each resolution gets a new repository.
            containerRegistry.Register(typeof(IGenericRepository<>), typeof(GenericRepository<>));

            // Singletons keep the state their callers share (session, menu, pending push, polling
            // events); the device services come from the platform initializer.
            containerRegistry.RegisterSingleton<SessionManager>();
            containerRegistry.RegisterSingleton<IAppCenterEventService, AppCenterEventService>();
            containerRegistry.RegisterSingleton<IAppLifecycleService, AppLifecycleService>();
            containerRegistry.RegisterSingleton<IAssociatedCaseService, AssociatedCaseService>();
            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            containerRegistry.RegisterSingleton<IChatCommandService, ChatCommandService>();
            containerRegistry.RegisterSingleton<IChatMessageHubService, ChatMessageHubService>();
            containerRegistry.RegisterSingleton<IChatMessageService, ChatMessageService>();
            containerRegistry.RegisterSingleton<IChatRoomContactsService, ChatRoomContactsService>();
            containerRegistry.RegisterSingleton<IChatRoomHubService, ChatRoomHubService>();
            containerRegistry.RegisterSingleton<IChatRoomInviteeService, ChatRoomInviteeService>();
            containerRegistry.RegisterSingleton<IChatRoomService, ChatRoomService>();
            containerRegistry.RegisterSingleton<IConfigurableAppSettingsService, ConfigurableAppSettingsService>();
            containerRegistry.RegisterSingleton<IContactService, ContactService>();
            containerRegistry.RegisterSingleton<IDataDeleter, DataDeleter>();
            containerRegistry.RegisterSingleton<IDatabaseMaintenance, DatabaseMaintenance>();
            containerRegistry.RegisterSingleton<IDateTimeService, DateTimeService>();
            containerRegistry.RegisterSingleton<IDebugInfoService, DebugInfoService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.RegisterSingleton<IDownloadService, DownloadService>();
            containerRegistry.RegisterSingleton<IFlyoutMenuService, FlyoutMenuService>();
            containerRegistry.RegisterSingleton<IHubApiService, HubApiService>();
            containerRegistry.RegisterSingleton<IHubEndpointService, HubEndpointService>();
            containerRegistry.RegisterSingleton<ILocalDatabaseService, LocalDatabaseService>();
            containerRegistry.RegisterSingleton<IMessagesPageService, MessagesPageService>();
            containerRegistry.RegisterSingleton<INotificationRegistrationService, NotificationRegistrationService>();
            containerRegistry.RegisterSingleton<IPinService, PinService>();
            containerRegistry.RegisterSingleton<IPushNotificationActionService, PushNotificationActionService>();
            containerRegistry.RegisterSingleton<IRegistrationService, RegistrationService>();
            containerRegistry.RegisterSingleton<ISecureStorageService, SecureStorageService>();
            containerRegistry.RegisterSingleton<ITargetHostEnvironmentService, TargetHostEnvironmentService>();
            containerRegistry.RegisterSingleton<IUserHubService, UserHubService>();
            // Not a singleton: each one wraps the navigation service it is resolved with.
            containerRegistry.Register<IAppNavigationService, AppNavigationService>();

            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<FlyoutMenuPage>();
            containerRegistry.RegisterForNavigation<RoomsPage>();
            containerRegistry.RegisterForNavigation<SelectHostPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<ProfilePage>();
            containerRegistry.RegisterForNavigation<LicensesPage>();
            containerRegistry.RegisterForNavigation<MessagesPage>();
            containerRegistry.RegisterForNavigation<ChatCommandPage>();
            containerRegistry.RegisterForNavigation<RoomDetailPage>();
            containerRegistry.RegisterForNavigation<ChatRoomTitleEditPage>();
            containerRegistry.RegisterForNavigation<RoomDetailContactsPage>();
            containerRegistry.RegisterForNavigation<CreateChatPage>();
            containerRegistry.RegisterForNavigation<AssociateCasePage>();
            containerRegistry.RegisterForNavigation<CreateChatContactsPage>();
            containerRegistry.RegisterForNavigation<CarouselPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<PreRegistrationPage>();
            containerRegistry.RegisterForNavigation<VerificationCodePage>();
            containerRegistry.RegisterForNavigation<RegistrationPage>();
            containerRegistry.RegisterForNavigation<ConfirmationPage>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage>();
            containerRegistry.RegisterForNavigation<ResetPasswordPage>();
            containerRegistry.RegisterForNavigation<PinEntryPage>();
            containerRegistry.RegisterForNavigation<PinSetupPage>();
        }

        private void LoadAdditionalServices()
        {
            var configuration = LoadConfiguration();

            // RegisterServices copies Microsoft.Extensions.DependencyInjection registrations into
            // the Prism container, which is how IOptions, ILogger and IHttpClientFactory become
            // resolvable.
            PrismContainerExtension.Current.RegisterServices(s =>
            {
                // Binds AppSettings to the whole merged root, so an environment file value
                // overrides the base value for the same key.
                s.Configure<brataVik.Models.AppSettings>(configuration);

                // With dispose set to true, the Serilog logger is disposed, and so flushed, when
                // the logging provider is disposed.
                s.AddLogging(loggingBuilder =>
                    loggingBuilder.AddSerilog(dispose: true));

                // The timeout covers the whole send, including the retries done by the policy
                // handlers. The handler pool is recycled every 5 minutes. The retry handler is
                // added first, so it wraps the circuit breaker and each retry attempt passes
                // through the breaker.
                s.AddHttpClient(HubConstants.Api.HttpClientName, client =>
                {
                    client.Timeout = TimeSpan
                        .FromSeconds(30);
                }).SetHandlerLifetime(TimeSpan.FromMinutes(5))
                .AddPolicyHandler(Policies.PollyPolicies.GetRetryPolicy())
                .AddPolicyHandler(Policies.PollyPolicies.GetCircuitBreakerPolicy());
            });
        }

        /// <summary>
        /// Two-pass load: the base file is read once only to find the "Environment" value, then
        /// read again together with the matching environment file. For example, "Environment":
        /// "Dev" selects brataVik.appSettings.Dev.json. Later sources override earlier ones key by
        /// key.
        /// </summary>
        private IConfigurationRoot LoadConfiguration()
        {
            var appsettings = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                "brataVik.appSettings.json");
            var environment = new ConfigurationBuilder()
                .AddJsonStream(appsettings)
                .Build()
                .GetValue<string>("Environment");

            // A fresh stream is opened because building the first configuration read the earlier
            // stream to its end.
            var appsettingsBase = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                "brataVik.appSettings.json");
            var appsettingsEnv = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                $"brataVik.appSettings.{ environment }.json");
            return new ConfigurationBuilder()
                .AddJsonStream(appsettingsBase)
                .AddJsonStream(appsettingsEnv)
                .Build();
        }

        /// <summary>
        /// Also async void. The saved state must be written before the process can be ended while
        /// in the background, which is why SavePropertiesAsync is awaited.
        /// </summary>
        protected override async void OnSleep()
        {
            base.OnSleep();
            // Stored as an int so the application properties store can persist the enum value.
            Current.Properties[AppConstants.ApplicationProperties.UserSessionState] = (int)GetService.Resolve<SessionManager>().CurrentSessionStateType;
            await Current.SavePropertiesAsync();

            if (Device.RuntimePlatform == Device.iOS)
            {
                AppLifecycleService.OnEnterBackground();
            }
        }

        /// <summary>
        /// Database maintenance is awaited first, so it finishes before the session check and
        /// before the iOS foreground notification.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await GetService.Resolve<IDatabaseMaintenance>().CheckAndPerform();

            var sessionManager = GetService.Resolve<SessionManager>();
            // A logged-in or PIN-valid session is checked on every resume; it is locked or logged
            // out only when the time since the last activity is past the delays.
            if (sessionManager.CurrentSessionStateType == Enum.UserSessionStateType.LoggedIn ||
                sessionManager.CurrentSessionStateType == Enum.UserSessionStateType.LoggedOutPinValid)
            {
                await sessionManager.LogoutForApiInactivityAsync();
            }

            // Only iOS gets the foreground notification, matching the iOS-only background call in
            // OnSleep.
            if (Device.RuntimePlatform == Device.iOS)
            {
                AppLifecycleService.OnEnterForeground();
            }
        }
    }
}
