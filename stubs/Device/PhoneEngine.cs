// Part of the phone stand-in: does Android's part for one run of the app. It starts the MainLauncher activity, runs
// the main thread, draws the screen and carries out the typed commands. It lives in the app's own load context
// (see Phone), so it uses the app's types directly and speaks to the outside in strings only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Firebase.Messaging;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Device
{
    internal sealed class PhoneEngine
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        private readonly string _dataDir;
        private readonly Action<string> _screenChanged;
        private readonly Action<string> _crashed;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private ScreenRenderer _renderer;
        private readonly List<object> _dialogs = new List<object>();
        private readonly List<string> _handed = new List<string>();
        private readonly HashSet<Page> _appeared = new HashSet<Page>();
        private readonly object _commandLock = new object();
        private Thread _mainThread;
        private Timer _watch;
        private Activity _activity;
        private Lazy<FirebaseMessagingService> _messagingService;
        private bool _paused;
        private string _shown;
        private List<ScreenElement> _elements = new List<ScreenElement>();

        public PhoneEngine(string dataDir, Action<string> screenChanged, Action<string> crashed)
        {
            _dataDir = Path.GetFullPath(dataDir);
            _messagingService = new Lazy<FirebaseMessagingService>(CreateMessagingService);
            _screenChanged = screenChanged;
            _crashed = crashed;
        }

        public void Start()
        {
            Directory.CreateDirectory(_dataDir);
            DeviceData.Folder = _dataDir;
            DeviceData.Handed += Hand;
            MainLooper.Crashed += ex => _crashed?.Invoke(Describe(ex));
            FirebaseMessaging.NewToken += token => Worker(() => MessagingService?.OnNewToken(token));

            _renderer = new ScreenRenderer(Android.App.Application.Context, url => Hand($"link: {url}"), ex => _crashed?.Invoke(Describe(ex)));
            _mainThread = new Thread(() => MainLooper.Run(_stop.Token)) { IsBackground = true, Name = "main" };
            _mainThread.Start();

            MainLooper.Invoke(() =>
            {
                // What Xamarin.Forms' Android platform answers: alerts and action sheets are shown by the phone.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) => _dialogs.Add(alert));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, sheet) => _dialogs.Add(sheet));

                var activityType = AppTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] class in the app");
                _activity = (Activity)Activator.CreateInstance(activityType);
                _activity.Intent = new Intent(Android.App.Application.Context, activityType);

                // OnCreate gets a null bundle, and only OnCreate, OnStart and OnResume are called;
                // Android also calls OnPostCreate after OnStart and OnPostResume after OnResume.
                Lifecycle("OnCreate", (object)null);
                Lifecycle("OnStart");
                Lifecycle("OnResume");
            });

            Settle();
            _watch = new Timer(_ => Watch(), null, 250, 250);
        }

        public string Screen()
        {
            lock (_commandLock)
            {
                return Show();
            }
        }

        public string Run(string command)
        {
            lock (_commandLock)
            {
                var words = Words(command);
                if (words.Count == 0)
                    return Show();

                switch (words[0].ToLowerInvariant())
                {
                    case "tap":
                        var tapped = Element(words, 2);
                        if (tapped.Tap == null)
                            return $"?? nothing happens when {words[1]} is tapped\n";
                        Touch(() => tapped.Tap());
                        break;
                    case "type":
                        var field = Element(words, 2);
                        if (field.Type == null)
                            return $"?? {words[1]} takes no typing\n";
                        var text = string.Join(" ", words.Skip(2));
                        Touch(() => field.Type(text));
                        break;
                    case "pick":
                        var picker = Element(words, 3);
                        if (picker.Pick == null)
                            return $"?? {words[1]} has nothing to pick\n";
                        var choice = string.Join(" ", words.Skip(2));
                        Touch(() => picker.Pick(choice));
                        break;
                    case "back":
                        MainLooper.Invoke(() =>
                        {
                            _activity.OnUserInteraction();
                            if (!CloseDialog())
                                _activity.OnBackPressed();
                        });
                        break;
                    case "menu":
                        Touch(() =>
                        {
                            var flyout = Flyout(Application.Current?.MainPage) ?? throw new InvalidOperationException("this screen has no menu");
                            flyout.IsPresented = !flyout.IsPresented;
                        });
                        break;
                    case "notifications":
                        return Notifications(new StringBuilder(), true).ToString();
                    case "open":
                        Open(words);
                        break;
                    case "push":
                        Push(words.Skip(1));
                        break;
                    case "pause":
                        if (!_paused)
                        {
                            MainLooper.Invoke(() =>
                            {
                                // Going to the background calls only OnPause and OnStop here;
                                // Android also calls OnSaveInstanceState, and OnTrimMemory with
                                // UiHidden, when the app leaves the screen.
                                Lifecycle("OnPause");
                                Lifecycle("OnStop");
                            });
                            _paused = true;
                        }
                        break;
                    case "resume":
                        Resume();
                        break;
                    case "trim":
                        // The level is always RunningLow, in the foreground or the background;
                        // Android picks the level from memory pressure and from whether the app is
                        // shown.
                        MainLooper.Invoke(() => _activity.OnTrimMemory(TrimMemory.RunningLow));
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words.ElementAtOrDefault(1) ?? "1", System.Globalization.CultureInfo.InvariantCulture)));
                        break;
                    case "screen":
                        break;
                    default:
                        return $"?? unknown command \"{words[0]}\": tap N, type N text, pick N choice, back, menu, notifications, open N, push key=value ..., pause, resume, trim, wait S, screen, quit\n";
                }

                Settle();
                return Show();
            }
        }

        /// <summary>
        /// Swiping the app away: it goes to the background (Forms saves its properties on sleep), then the process ends.
        /// </summary>
        public void Stop()
        {
            lock (_commandLock)
            {
                _watch?.Dispose();
                if (_activity != null && !_paused && _mainThread.IsAlive)
                {
                    try
                    {
                        MainLooper.Invoke(() =>
                        {
                            Lifecycle("OnPause");
                            Lifecycle("OnStop");
                        });
                        _paused = true;
                        Settle();
                    }
                    catch (Exception ex)
                    {
                        _crashed?.Invoke(Describe(ex));
                    }
                }
                _stop.Cancel();
                // The wait for the main thread ends after five seconds, and Stop then returns even
                // if that thread still runs; on Android the process would be ended.
                _mainThread?.Join(TimeSpan.FromSeconds(5));
            }
        }

        // What the app hands to the phone (a link to open, a mail to send) stays on the screen.
        private void Hand(string line)
        {
            lock (_handed)
                _handed.Add(line);
        }

        private ScreenElement Element(List<string> words, int count)
        {
            if (words.Count < count || !int.TryParse(words[1], out var number) || number < 1 || number > _elements.Count)
                throw new ArgumentException($"no element \"{words.ElementAtOrDefault(1)}\" on this screen (1-{_elements.Count})");
            return _elements[number - 1];
        }

        // A touch goes through the activity first (MainActivity watches it), then reaches the element.
        private void Touch(Action action)
        {
            MainLooper.Invoke(() =>
            {
                // The touch is a fixed down and up at (180, 380) with time 0, and the element's
                // action then runs directly. Android sends the event where the finger is and lets
                // the view under it handle it, so no hit test happens here.
                _activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 180, 380, MetaKeyStates.None));
                _activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 180, 380, MetaKeyStates.None));
                action();
            });
        }

        private void Resume()
        {
            if (!_paused)
                return;
            MainLooper.Invoke(() =>
            {
                Lifecycle("OnRestart");
                Lifecycle("OnStart");
                Lifecycle("OnResume");
            });
            _paused = false;
        }

        // Opening a notification sends its intent to the (single-top) activity, which Android pauses first or
        // brings back to the front; an auto-cancel notification goes away.
        private void Open(List<string> words)
        {
            var posted = NotificationManager.Posted;
            if (words.Count < 2 || !int.TryParse(words[1], out var number) || number < 1 || number > posted.Count)
                throw new ArgumentException($"no notification \"{words.ElementAtOrDefault(1)}\" ({posted.Count} posted)");

            var notification = posted[number - 1];
            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            if (notification.AutoCancel)
                manager.Cancel(notification.Id);

            var intent = notification.ContentIntent?.Intent;
            if (intent == null)
                return;

            MainLooper.Invoke(() =>
            {
                if (_paused)
                {
                    // Coming back from the background gets OnRestart and OnStart but no
                    // OnPostResume after OnResume, which Android would also call.
                    Lifecycle("OnRestart");
                    Lifecycle("OnStart");
                }
                else
                {
                    Lifecycle("OnPause");
                }
                Lifecycle("OnNewIntent", intent);
                Lifecycle("OnResume");
            });
            _paused = false;
        }

        // An FCM data message, handed to the app's messaging service on a worker thread as Firebase does.
        private void Push(IEnumerable<string> pairs)
        {
            var data = new Dictionary<string, string>();
            foreach (var pair in pairs)
            {
                var equals = pair.IndexOf('=');
                if (equals <= 0)
                    throw new ArgumentException($"\"{pair}\" is not key=value");
                data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }

            var service = MessagingService ?? throw new InvalidOperationException($"the app has no service for {MessagingEvent}");
            Worker(() => service.OnMessageReceived(new RemoteMessage(data)));
            Thread.Sleep(100);
        }

        private FirebaseMessagingService MessagingService => _messagingService.Value;

        private FirebaseMessagingService CreateMessagingService()
        {
            var type = AppTypes().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        // Runs app code off the main thread; what it throws, even from async void, is shown rather than ending the run.
        private void Worker(Action action)
        {
            var context = new WorkerContext(ex => _crashed?.Invoke(Describe(ex)));
            context.Post(_ => action(), null);
        }

        private void Lifecycle(string name, params object[] args)
        {
            var method = typeof(Activity).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingMethodException(nameof(Activity), name);
            try
            {
                method.Invoke(_activity, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private static IEnumerable<Type> AppTypes()
        {
            var assembly = Assembly.Load("brataVik.Droid");
            return assembly.GetTypes();
        }

        // Waits until the main thread has had nothing to do for a moment (at most a few seconds).
        private static void Settle()
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            Thread.Sleep(30);
            while (MainLooper.IdleMilliseconds < 150 && DateTime.UtcNow < until)
                Thread.Sleep(20);
        }

        private void Watch()
        {
            if (!Monitor.TryEnter(_commandLock))
                return;
            try
            {
                if (MainLooper.IdleMilliseconds < 100)
                    return;
                var before = _shown;
                var now = Show();
                if (now != before)
                    _screenChanged?.Invoke(now);
            }
            catch (Exception ex)
            {
                _crashed?.Invoke(Describe(ex));
            }
            finally
            {
                Monitor.Exit(_commandLock);
            }
        }

        private string Show()
        {
            var text = MainLooper.Invoke(Render);
            _shown = text;
            return text;
        }

        // Runs on the main thread.
        private string Render()
        {
            // Pages are platform-enabled and get Appearing or Disappearing only when the screen is
            // drawn, which happens through Screen, Run or the Watch timer, rather than when
            // Android lays them out.
            Sync();
            _renderer.Clear();

            var app = Application.Current;
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var page = (Page)popup ?? Chain(app).Shown;

            if (_paused)
            {
                _renderer.Plain("== (home screen: the app is in the background)");
            }
            else if (page == null)
            {
                _renderer.Plain("== (nothing shown)");
            }
            else
            {
                _renderer.Plain($"== {page.GetType().Name} \"{page.Title}\"");
                var dialog = _dialogs.LastOrDefault();
                if (dialog != null)
                {
                    DrawDialog(dialog);
                }
                else
                {
                    // The navigation bar's own view, when the page gives one.
                    if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is Xamarin.Forms.View titleView)
                        _renderer.Content(titleView);
                    _renderer.Content(page);
                }
            }

            _elements = _renderer.Elements.ToList();
            var text = new StringBuilder(_renderer.Text);
            Notifications(text, false);
            lock (_handed)
            {
                foreach (var line in _handed)
                    text.AppendLine($"-> {line}");
            }
            return text.ToString();
        }

        private void DrawDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    _renderer.Plain($"!! alert \"{alert.Title}\": {alert.Message?.Replace("\n", " / ")}");
                    if (alert.Accept != null)
                        _renderer.Element($"button: {alert.Accept}", () => Answer(alert, () => alert.SetResult(true)));
                    if (alert.Cancel != null)
                        _renderer.Element($"button: {alert.Cancel}", () => Answer(alert, () => alert.SetResult(false)));
                    break;
                case ActionSheetArguments sheet:
                    _renderer.Plain($"!! choose \"{sheet.Title}\"");
                    foreach (var button in sheet.Buttons ?? Enumerable.Empty<string>())
                        _renderer.Element($"button: {button}", () => Answer(sheet, () => sheet.SetResult(button)));
                    if (sheet.Destruction != null)
                        _renderer.Element($"button: {sheet.Destruction}", () => Answer(sheet, () => sheet.SetResult(sheet.Destruction)));
                    if (sheet.Cancel != null)
                        _renderer.Element($"button: {sheet.Cancel}", () => Answer(sheet, () => sheet.SetResult(sheet.Cancel)));
                    break;
            }
        }

        private void Answer(object dialog, Action setResult)
        {
            _dialogs.Remove(dialog);
            setResult();
        }

        // Back dismisses an open alert or action sheet, as its cancel.
        private bool CloseDialog()
        {
            switch (_dialogs.LastOrDefault())
            {
                case AlertArguments alert:
                    Answer(alert, () => alert.SetResult(false));
                    return true;
                case ActionSheetArguments sheet:
                    Answer(sheet, () => sheet.SetResult(sheet.Cancel));
                    return true;
            }
            return false;
        }

        private StringBuilder Notifications(StringBuilder text, bool always)
        {
            var posted = NotificationManager.Posted;
            if (posted.Count > 0 || always)
                text.AppendLine($"-- notifications: {posted.Count}");
            for (var i = 0; i < posted.Count; i++)
            {
                var n = posted[i];
                var number = n.Number > 0 ? $" ({n.Number})" : "";
                text.AppendLine($"#{i + 1} [{n.ChannelId}] {n.Title}: {n.Text}{number}");
            }
            return text;
        }

        // What Android's renderers do as pages come and go: a shown page is platform-enabled (its pending alerts go
        // out) and appears; a page no longer shown disappears.
        private void Sync()
        {
            var app = Application.Current;
            if (app == null)
                return;

            var chain = Chain(app);
            var shown = new List<Page>(chain.Pages);
            shown.AddRange(PopupNavigation.Instance.PopupStack);

            foreach (var gone in _appeared.Where(p => !shown.Contains(p)).ToList())
            {
                _appeared.Remove(gone);
                gone.SendDisappearing();
            }

            foreach (var page in shown)
            {
                // IsPlatformEnabled is set again on each shown page at every draw, and never
                // cleared when a page leaves the screen.
                page.IsPlatformEnabled = true;
                if (_appeared.Add(page))
                    page.SendAppearing();
            }
        }

        // The pages on screen from the top modal page (or the main page) down; Shown is the one whose content shows.
        private static (List<Page> Pages, Page Shown) Chain(Application app)
        {
            var pages = new List<Page>();
            Page shown = null;
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;

            while (page != null)
            {
                pages.Add(page);
                shown = page;
                switch (page)
                {
                    case FlyoutPage flyoutPage:
                        if (flyoutPage.Flyout != null)
                            pages.Add(flyoutPage.Flyout);
                        if (flyoutPage.IsPresented)
                        {
                            shown = flyoutPage.Flyout;
                            page = null;
                        }
                        else
                        {
                            page = flyoutPage.Detail;
                        }
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }

            return (pages, shown);
        }

        private static FlyoutPage Flyout(Page page)
        {
            while (page != null)
            {
                if (page is FlyoutPage flyoutPage)
                    return flyoutPage;
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return null;
        }

        // Words of a command; "double quotes" keep spaces in one word, also after key= in push.
        private static List<string> Words(string command)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var quoted = false;
            var any = false;

            foreach (var c in command.Trim())
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
            return words;
        }

        private static string Describe(Exception ex)
        {
            if (ex is TargetInvocationException target && target.InnerException != null)
                ex = target.InnerException;
            return $"{ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}";
        }

        private sealed class WorkerContext : SynchronizationContext
        {
            private readonly Action<Exception> _crashed;

            public WorkerContext(Action<Exception> crashed)
            {
                _crashed = crashed;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SetSynchronizationContext(this);
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        _crashed(ex);
                    }
                });
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
