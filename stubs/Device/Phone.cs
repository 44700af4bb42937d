// Part of the phone stand-in: the driver behind the typed commands, used by Program and by the tests. Each phone
// runs the app in a load context of its own, as a new process would: Xamarin.Forms, Prism, Essentials, the popup
// stack, the notification shade and the app's own statics all start fresh, so phones can run one after another
// (or side by side) in one process. It speaks in strings: the screen as text and the commands as typed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;

namespace Device
{
    public sealed class Phone : IDisposable
    {
        private readonly string _dataDir;
        private readonly List<string> _crashes = new List<string>();
        private object _engine;
        private bool _started;

        /// <param name="dataDir">The phone's data folder (preferences, secure storage, Forms properties, database):
        /// the same folder again is a relaunch, another folder another phone.</param>
        public Phone(string dataDir = ".device")
        {
            _dataDir = Path.GetFullPath(dataDir);
        }

        /// <summary>
        /// Raised (off the caller's thread) with the new screen when it changes without a command.
        /// </summary>
        public event Action<string> ScreenChanged;

        /// <summary>
        /// Raised with what the app threw on the main thread or in a worker (Android would have closed the app).
        /// </summary>
        public event Action<string> Crashed;

        public IReadOnlyList<string> Crashes
        {
            get
            {
                lock (_crashes)
                    return _crashes.ToList();
            }
        }

        /// <summary>
        /// Launches the app: creates the MainLauncher activity and takes it through OnCreate, OnStart and OnResume.
        /// </summary>
        public void Start()
        {
            if (_started)
                throw new InvalidOperationException("the phone has started already");
            _started = true;

            var context = new AppLoadContext(Path.GetDirectoryName(typeof(Phone).Assembly.Location));
            var assembly = context.LoadFromAssemblyPath(typeof(Phone).Assembly.Location);
            var engineType = assembly.GetType("Device.PhoneEngine");

            Action<string> screenChanged = screen => ScreenChanged?.Invoke(screen);
            Action<string> crashed = crash =>
            {
                lock (_crashes)
                    _crashes.Add(crash);
                Crashed?.Invoke(crash);
            };

            _engine = Activator.CreateInstance(engineType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                                               new object[] { _dataDir, screenChanged, crashed }, null);
            Call("Start");
        }

        /// <summary>
        /// The screen as it is now: "== PageType "Title"", then one numbered line per element, then the posted
        /// notifications and what the app handed to the phone.
        /// </summary>
        public string Screen() => (string)Call("Screen");

        /// <summary>
        /// Carries out one typed command (tap N, type N text, pick N choice, back, menu, notifications, open N,
        /// push key=value ..., pause, resume, trim, wait S, screen) and returns the screen after it settles.
        /// A command that makes no sense on this screen throws ArgumentException.
        /// </summary>
        public string Run(string command) => (string)Call("Run", command);

        /// <summary>
        /// Waits until the screen shows <paramref name="text"/>; false if it did not within the time.
        /// </summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Screen().Contains(text))
                    return true;
                if (DateTime.UtcNow >= until)
                    return false;
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Ends the run as swiping the app away does: it goes to the background first (saving what it saves there).
        /// </summary>
        public void Dispose()
        {
            if (_engine != null)
                Call("Stop");
            _engine = null;
        }

        private object Call(string name, params object[] args)
        {
            if (_engine == null)
                throw new InvalidOperationException("the phone is not running");
            try
            {
                return _engine.GetType().GetMethod(name).Invoke(_engine, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        // Loads the app and its libraries afresh from the program's folder; the .NET framework itself is shared.
        private sealed class AppLoadContext : AssemblyLoadContext
        {
            private readonly string _folder;
            private readonly Dictionary<string, string> _trusted;

            public AppLoadContext(string folder) : base("phone")
            {
                _folder = folder;
                _trusted = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? "")
                    .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                    .GroupBy(Path.GetFileNameWithoutExtension, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                // What the host takes from the framework stays shared; what it takes from the program's folder is loaded again.
                if (_trusted.TryGetValue(assemblyName.Name, out var trusted))
                    return Path.GetDirectoryName(trusted) == _folder ? LoadFromAssemblyPath(trusted) : null;

                var path = Path.Combine(_folder, assemblyName.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
