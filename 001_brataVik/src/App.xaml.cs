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
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Views;
using brataVik.Views.RegistrationLogin;

namespace brataVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        private IAppLifecycleService _appLifecycleService;
        private IAppLifecycleService AppLifecycleService
        {
            get
            {
                return
                    _appLifecycleService ?? (_appLifecycleService = GetService.Resolve<Services.Interfaces.IAppLifecycleService>());
            }
        }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Runs once per type before any instance exists, so the container is ready when
        /// CreateContainerExtension returns it.
        /// </summary>
        static App()
        {
            // Run this static constructor as soon as the application loads
            PrismContainerExtension.Init();
            VersionTracking.Track();
        }

        /// <summary>
        /// async void: exceptions thrown after an await are not observed by the caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            var sessionManager = GetService.Resolve<SessionManager>();
            var appSettingsService = GetService.Resolve<IConfigurableAppSettingsService>();
            var configureAppSetting = appSettingsService.Get();
            var appNavigationService = GetService.Resolve<IAppNavigationService>();

            // Reads the activity time saved in the application properties. If the key is missing,
            // TryGetValue yields false and the app starts a new session on the carousel.
            var isInSessionProps = Current.Properties.TryGetValue("LastKnownAppActivityTime", out DateTime lastKnownAppActivityTime);

            if (isInSessionProps)
            {
                // The PIN login is checked only when a stored activity time exists, so both
                // conditions must hold before the resume path is tried.
                isInSessionProps = await sessionManager.IsPinLoginValidAsync();
            }

            if (isInSessionProps)
            {
                // session is not expired as a whole
                int delay = configureAppSetting.PinAutoLogoutDelay;

                // A stored time of DateTime.MinValue counts as no activity. With a delay of 5, an
                // activity 4 minutes ago resumes the session and one 6 minutes ago starts a new
                // one. A delay of 0 or less never resumes.
                if ((lastKnownAppActivityTime > DateTime.MinValue) && DateTime.Now.Subtract(lastKnownAppActivityTime) < TimeSpan.FromMinutes(delay))
                {
                    // in delay period
                    var target_host = await GetService.Resolve<ISecureStorageService>().Get("target_host");

                    // A null or empty target host sends the user to host selection instead of the
                    // rooms page.
                    if (string.IsNullOrEmpty(target_host))
                    {
                        await appNavigationService.ResetStackAndNavigateToAsync<SelectHostPage>();
                    }
                    else
                    {
                        await appNavigationService.ResetStackAndNavigateToAsync<RoomsPage>();
                    }

                    // The PIN entry page is pushed on top of the reset stack. After the PIN is
                    // entered, going back leaves the user on the host or rooms page.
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
            Microsoft.AppCenter.AppCenter.Start(
                "android={android-app-secret};" +
                "ios={ios-app-secret};",
                typeof(Analytics), typeof(Crashes));
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            return PrismContainerExtension.Current;
        }

        private void LoadAdditionalServices()
        {
            var configuration = LoadConfiguration();

            PrismContainerExtension.Current.RegisterServices(s =>
            {
                s.Configure<brataVik.Models.AppSettings>(configuration);

                s.AddLogging(loggingBuilder =>
                    loggingBuilder.AddSerilog(dispose: true));

                s.AddHttpClient("hub", client =>
                {
                    client.Timeout = TimeSpan
                        .FromSeconds(30);
                }).SetHandlerLifetime(TimeSpan.FromMinutes(5))
                .AddPolicyHandler(Policies.PollyPolicies.GetRetryPolicy())
                .AddPolicyHandler(Policies.PollyPolicies.GetCircuitBreakerPolicy());
            });
        }

        private IConfigurationRoot LoadConfiguration()
        {
            // The base settings are read once only to find the Environment value, which picks the
            // environment-specific resource name.
            var appsettings = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                "brataVik.appSettings.json");
            var environment = new ConfigurationBuilder()
                .AddJsonStream(appsettings)
                .Build()
                .GetValue<string>("Environment");

            // A new stream is opened because the first one has already been consumed. Sources
            // added later override earlier keys, so environment values win over base values.
            var appsettingsBase = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                "brataVik.appSettings.json");
            var appsettingsEnv = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(
                $"brataVik.appSettings.{ environment }.json");
            IConfiguration Configuration = new ConfigurationBuilder()
                .AddJsonStream(appsettingsBase)
                .AddJsonStream(appsettingsEnv)
                .Build();

            return Configuration as IConfigurationRoot;
        }

        protected override async void OnSleep()
        {
            base.OnSleep();
            // The session state is stored as an int so it can be saved in the application
            // properties.
            Current.Properties["UserSessionState"] = (int)GetService.Resolve<SessionManager>().CurrentSessionStateType;
            await Current.SavePropertiesAsync();

            // The lifecycle service is resolved lazily on first use and is only called on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                AppLifecycleService.OnEnterBackground();
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Database maintenance finishes before the session check, so the check only starts
            // after that await completes.
            await GetService.Resolve<Services.Interfaces.IDatabaseMaintenance>().CheckAndPerform();

            var sessionManager = GetService.Resolve<SessionManager>();
            // Any logged-in or PIN-valid session is logged out on every resume, whatever the time
            // spent in the background.
            if (sessionManager.CurrentSessionStateType == Enum.UserSessionStateType.LoggedIn ||
                sessionManager.CurrentSessionStateType == Enum.UserSessionStateType.LoggedOutPinValid)
            {
                await sessionManager.LogoutForApiInactivityAsync();
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                AppLifecycleService.OnEnterForeground();
            }
        }
    }
}
