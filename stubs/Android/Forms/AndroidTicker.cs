// Stands in for Xamarin.Forms.Platform.Android's ticker: animation frames come from the main thread's queue, ~60 a second.
using System;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidTicker : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => MainLooper.Post(() => SendSignals()), null, TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
