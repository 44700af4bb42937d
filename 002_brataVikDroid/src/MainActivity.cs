/*
 * Hosts the Xamarin.Forms app in a single Android activity and routes platform events into shared
 * services. OnCreate first initializes SQLite, popups, Forms and image caching, and loads App with
 * the Android service registrations. It then requests the Firebase installation id, so that
 * OnSuccess can store the messaging token, creates the notification channels and processes any
 * notification action carried by the launching intent. Later intents, lifecycle callbacks and user
 * interaction use the same lazily resolved services: notification actions go to the push action
 * service, pause and resume drive the unread-message local notification, and each interaction
 * extends the session. During touch dispatch the activity can report no current focus when the
 * touch falls inside the chat editor.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using FFImageLoading.Forms.Platform;
using Firebase;
using Firebase.Installations;
using Firebase.Messaging;
using brataVik.Droid.PlatformServices.Interfaces;
using brataVik.Droid.Renderers;
using brataVik.Enum;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Rg.Plugins.Popup;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidApp = Android.App.Application;
using Platform = Xamarin.Essentials.Platform;
using Rectangle = Xamarin.Forms.Rectangle;
using View = Android.Views.View;
using SQLitePCL;
using Prism.Ioc;

namespace brataVik.Droid
{
    /// <summary>
    /// SingleTop delivers a notification tap through OnNewIntent when this activity is already on
    /// top, instead of creating a new instance. Declaring the screen size and orientation changes
    /// keeps the activity from being recreated when they happen.
    /// </summary>
    [Activity(
        Label = "iTransplant",
        LaunchMode = LaunchMode.SingleTop,
        MainLauncher = true,
        Icon = "@mipmap/iTransplantApp",
        Theme = "@style/Theme.Splash",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        #region Private 

        /// <summary>
        /// Assigned in OnCreate, and later used by OnTrimMemory and ProcessNotificationActions.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Each service property resolves through GetService on its first access and caches the
        /// result in its backing field, so lookup waits until the property is actually used.
        /// </summary>
        private IPushNotificationActionService NotificationActionService => _notificationActionService ?? (_notificationActionService = GetService.Resolve<IPushNotificationActionService>());
        private IPushNotificationActionService _notificationActionService;
        private IAppCenterEventService AppCenterEventService => _appCenterEventService ?? (_appCenterEventService = GetService.Resolve<IAppCenterEventService>());
        private IAppCenterEventService _appCenterEventService;
        private IDeviceRegistrationService DeviceRegistrationService => _deviceRegistrationService ?? (_deviceRegistrationService = GetService.Resolve<IDeviceRegistrationService>());
        private IDeviceRegistrationService _deviceRegistrationService;
        private ILocalNotificationService LocalNotificationService => _localNotificationService ?? (_localNotificationService = GetService.Resolve<ILocalNotificationService>());
        private ILocalNotificationService _localNotificationService;

        #endregion

        public MainActivity()
        {
        }

        #region Protected

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Replaces the splash theme set in the Activity attribute; it has to happen before
            // base.OnCreate builds the window with the current theme.
            SetTheme(Resource.Style.MainTheme);
            // Initializes the SQLite native provider before LoadApplication creates the shared
            // app.
            SQLitePCL.Batteries_V2.Init();

            _logger = LoggingHelper.Log();

            // These layouts must be assigned before base.OnCreate, which uses them for the Forms
            // tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // Initialize the popups library, must be called before LoadApplication
            Popup.Init(this);

            // Initialize the form
            Forms.Init(this, savedInstanceState);

            // Passing true enables the fast renderer for cached images; both calls come before the
            // app is loaded.
            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();

            // AndroidInitializer registers the platform services that the lazy properties above
            // and the ContainerLocator lookup below resolve.
            LoadApplication(new App(new AndroidInitializer()));

            // The success listener is this activity, so OnSuccess runs once the installation id
            // request completes.
            if (DeviceRegistrationService.AreNotificationsSupported)
            {
                FirebaseInstallations.GetInstance(FirebaseApp.Instance)
                                     .GetId()
                                     .AddOnSuccessListener(this);
            }

            // On Android 8.0 and later, notifications can only be shown after their channel
            // exists.
            CreateNotificationChannels();

            // The intent may contain notification actions
            ProcessNotificationActions(Intent);

            var appSettings = Prism.Ioc.ContainerLocator.Current.Resolve<IOptions<AppSettings>>()?.Value;
            // Enum.Parse is case-sensitive, so the configured environment must match an
            // EnvironmentType member name exactly, e.g. Development.
            var environment = System.Enum.Parse<EnvironmentType>(appSettings?.Environment);

            // The Secure flag blocks screenshots and hides the window content in the recent apps
            // preview.
            if (environment != EnvironmentType.Development)
            {
                // Block screenshots everywhere but on a developer's build
                Window?.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            }
        }

        public override async void OnTrimMemory(TrimMemory level)
        {
            base.OnTrimMemory(level);

            // Only these two running levels log the warning and track memory pressure; every other
            // trim level goes only to the base handler.
            if (level == TrimMemory.RunningCritical ||
                level == TrimMemory.RunningLow)
            {
                _logger.LogWarning("Android low memory warning");

                await AppCenterEventService.TrackMemoryPressure();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarding the result lets Xamarin.Essentials complete its pending permission
            // requests before the base activity handles them.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The base handler is passed as a fallback, so back closes an open popup first and does
        /// normal back navigation only when none is open.
        /// </summary>
        public override void OnBackPressed()
        {
            // Intercept the Hardware Back Button and close open popups
            Popup.SendBackPressed(base.OnBackPressed);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            #region Hide Keyboard on tap
            View view = CurrentFocus;
            bool ret;

            // Walks four parents up from the focused native view; the tap is checked only when
            // that ancestor is a ChatEditorViewRenderer.
            if (view?.Parent?.Parent?.Parent?.Parent is ChatEditorViewRenderer parent)
            {

                int[] scrcoords = new int[2];

                parent.GetLocationOnScreen(scrcoords);

                // Converts raw screen coordinates into the parent's layout space: e.g. raw x 300,
                // parent on screen at x 20 and Left 10 gives 300 + 10 - 20 = 290, which is tested
                // against the rectangle starting at Left.
                float x = e.RawX + parent.Left - scrcoords[0];
                float y = e.RawY + parent.Top - scrcoords[1];

                Rectangle w = new Rectangle(parent.Left, parent.Top, parent.Width, parent.Height);

                // While this flag is set, CurrentFocus returns null, so the base dispatch below
                // sees no focused view for a touch inside the editor.
                _ignoreNewFocus = w.Contains(x, y);
            }

            ret = base.DispatchTouchEvent(e);

            // Cleared right after dispatch so CurrentFocus behaves normally outside this call.
            _ignoreNewFocus = false;

            return ret;

            #endregion
        }

        /// <summary>
        /// True only during the base dispatch of a touch that lands inside the chat editor.
        /// </summary>
        private bool _ignoreNewFocus;

        public override View CurrentFocus => _ignoreNewFocus ? null : base.CurrentFocus;

        #region Firebase Notifications

        /// <summary>
        /// Runs when the installation id request from OnCreate succeeds, then awaits the messaging
        /// token and stores its string form in the registration service.
        /// </summary>
        public async void OnSuccess(Java.Lang.Object result)
        {
            // Get the device token and save it in the service
            var token = await FirebaseMessaging.Instance.GetToken();
            DeviceRegistrationService.Token = token.ToString();
        }

        #endregion

        #region Actions in Notification

        /// <summary>
        /// Because of SingleTop, a notification tap while this activity is on top arrives here
        /// instead of OnCreate, and goes through the same action processing.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            ProcessNotificationActions(intent);
        }

        private void ProcessNotificationActions(Intent intent)
        {
            try
            {
                // Intents without an action extra, such as ordinary launches, are ignored.
                if (intent?.HasExtra("action") == true)
                {
                    var action = intent.GetStringExtra("action");
                    var identifier = intent.GetStringExtra("identifier");
                    var chatRoomId = intent.GetStringExtra("chatroomid");
                    var chatRoomUnreadCount = intent.GetStringExtra("unreadchatroom");

                    // All checks must pass or nothing is triggered: the action must be a key in
                    // ActionMappings, identifier and chat room id must parse as Guids and the
                    // unread count as an int, e.g. an unread extra of "abc" drops the whole
                    // action.
                    if (!string.IsNullOrEmpty(action) &&
                        PushNotificationActionService.ActionMappings.TryGetValue(action, out var pushNotificationActionType) &&
                        Guid.TryParse(identifier, out Guid target) &&
                        Guid.TryParse(chatRoomId, out Guid chatroom) &&
                        int.TryParse(chatRoomUnreadCount, out int unreadCount))
                    {
                        // TargetIdentifier keeps the original identifier string, while the chat
                        // room id and unread count use the parsed values.
                        var pushNotificationActionData = new DTO.PushNotificationData
                        {
                            ActionType = pushNotificationActionType,
                            TargetIdentifier = identifier,
                            ChatRoomId = chatroom,
                            ChatRoomUnreadMessageCount = unreadCount
                        };

                        NotificationActionService.TriggerUserAction(pushNotificationActionData);
                    }
                }
            }
            catch (Exception ex)
            {
                // We don't want a crash because of notification actions. So, swallow.
                ErrorManagementService.LogException(_logger, ex, LogLevel.Critical);
            }
        }

        /// <summary>
        /// High importance lets new-message notifications make sound, while Min importance keeps
        /// unread-message notifications silent and out of the status bar.
        /// </summary>
        private void CreateNotificationChannels()
        {
            // Create the notification channels.
            
            // Create the messaging notification channel.
            CreateNotificationChannel("brataVik_new_message_notification_channel",
                                      "New Messages",
                                      "New Message notifications appear in this channel",
                                      NotificationImportance.High);
            // Create the unread messages notification channel.
            CreateNotificationChannel("brataVik_unread_message_notification_channel",
                                      "Unread Messages",
                                      "Unread Message notifications appear in this channel",
                                      NotificationImportance.Min);
        }

        private void CreateNotificationChannel(string notificationChannelId, 
                                               string notificationChannelName, 
                                               string notificationChannelDescription,
                                               NotificationImportance notificationImportance)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are supported starting from Android 8.0 (Oreo)
                return;
            }

            var notificationChannel = new NotificationChannel(notificationChannelId, notificationChannelName, notificationImportance)
            {
                Description = notificationChannelDescription
            };

            // If the notification manager can't be obtained, the pattern match fails and the
            // channel is simply not created.
            if (GetSystemService(NotificationService) is NotificationManager notificationManager)
            {
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
        }

        #endregion

        /// <summary>
        /// Android calls this for every key, touch or trackball event reaching the activity, so
        /// every interaction extends the session; the SessionManager is resolved again on each call
        /// instead of being cached.
        /// </summary>
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();

            var sessionManager = GetService.Resolve<SessionManager>();
            sessionManager.ExtendSession();
        }

        /// <summary>
        /// Pairs with OnResume: leaving the foreground sends the unread-message local notification,
        /// and returning resets its counter.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            LocalNotificationService.SendUnreadMessageLocalNotification();
        }

        protected override void OnResume()
        {
            base.OnResume();

            LocalNotificationService.ResetNotificationCounter();
        }

        #endregion
    }
}
