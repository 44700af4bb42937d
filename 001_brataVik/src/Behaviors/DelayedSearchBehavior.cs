using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace brataVik.Behaviors
{
    /// <summary>
    /// Runs SearchCommand once typing in the search bar pauses, with a token that is cancelled as
    /// soon as the text changes again, so a slower earlier search can drop its results.
    /// </summary>
    public class DelayedSearchBehavior : BindableBehavior<SearchBar>
    {
        private const int DelayMilliseconds = 500;

        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(DelayedSearchBehavior), null);

        private CancellationTokenSource _cancellationTokenSource;

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        protected override void OnAttachedTo(SearchBar element)
        {
            base.OnAttachedTo(element);
            element.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(SearchBar view)
        {
            view.TextChanged -= OnTextChanged;
            _cancellationTokenSource?.Cancel();
            base.OnDetachingFrom(view);
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _cancellationTokenSource?.Cancel();
            var cancellationTokenSource = new CancellationTokenSource();
            _cancellationTokenSource = cancellationTokenSource;

            try
            {
                await Task.Delay(DelayMilliseconds, cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // The command runs on the main thread, as a direct event handler would.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!cancellationTokenSource.IsCancellationRequested && SearchCommand != null && SearchCommand.CanExecute(cancellationTokenSource.Token))
                {
                    SearchCommand.Execute(cancellationTokenSource.Token);
                }
            });
        }
    }
}
