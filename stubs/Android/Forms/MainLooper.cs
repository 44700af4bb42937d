// Stands in for Android's main Looper and its Handler: the app's main (UI) thread and the queue of work posted to it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLooper
    {
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static Thread _thread;
        private static long _lastWork;
        private static volatile bool _busy;

        /// <summary>
        /// An exception thrown by work on the main thread; Android would end the app here, the phone shows it.
        /// </summary>
        public static event Action<Exception> Crashed;

        public static bool IsMainThread => _thread != null && Thread.CurrentThread == _thread;

        /// <summary>
        /// Milliseconds since the main thread last ran a piece of work.
        /// </summary>
        public static long IdleMilliseconds => _busy || _queue.Count > 0 ? 0 : _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastWork);

        public static void Post(Action action) => _queue.Add(action);

        public static void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(action);
            }, null, delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs <paramref name="func"/> on the main thread and waits for its result.
        /// </summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>
        /// Makes the calling thread the main thread and runs posted work on it until <paramref name="token"/> is cancelled.
        /// </summary>
        public static void Run(CancellationToken token)
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());

            while (!token.IsCancellationRequested)
            {
                Action action;
                try
                {
                    action = _queue.Take(token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                _busy = true;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Crashed?.Invoke(ex);
                }
                Interlocked.Exchange(ref _lastWork, _clock.ElapsedMilliseconds);
                _busy = false;
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
