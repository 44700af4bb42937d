/*
 * Builds a one-row heading: a bold title label in a star-width column and an arrow label in an
 * auto-width column on the right. The title text is recomputed from Title and IsRequired, and the
 * arrow shows only while NavigationCommand is set; tap recognizers on both labels are bound to
 * that command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace brataVik.Controls
{
    /// <summary>
    /// Section heading for a page: the title, a " *" when the section is required, and a "›" that
    /// runs NavigationCommand when one is set.
    /// </summary>
    public class PageSubtitleView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(PageSubtitleView), null, propertyChanged: OnTitleChanged);

        /// <summary>
        /// Shares OnTitleChanged with Title, and that callback reads both current values, so the
        /// text is right whichever of the two is set first.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(PageSubtitleView), false, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty NavigationCommandProperty =
            BindableProperty.Create(nameof(NavigationCommand), typeof(ICommand), typeof(PageSubtitleView), null, propertyChanged: OnNavigationCommandChanged);

        private readonly Label _titleLabel;
        private readonly Label _navigationLabel;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsRequired
        {
            get => (bool)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }

        public ICommand NavigationCommand
        {
            get => (ICommand)GetValue(NavigationCommandProperty);
            set => SetValue(NavigationCommandProperty, value);
        }

        public PageSubtitleView()
        {
            _titleLabel = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            _navigationLabel = new Label { Text = "›", IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };

            // Both labels run the command, so tapping the heading or the arrow navigates alike.
            var titleTap = new TapGestureRecognizer();
            // The binding source is this view, so a later change of NavigationCommand reaches the
            // recognizers without rewiring.
            titleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(NavigationCommand), source: this));
            _titleLabel.GestureRecognizers.Add(titleTap);
            var navigationTap = new TapGestureRecognizer();
            navigationTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(NavigationCommand), source: this));
            _navigationLabel.GestureRecognizers.Add(navigationTap);

            // Padding is 15 on the left and right and 10 on the top and bottom; the star column
            // takes the remaining width, which pushes the arrow to the right edge.
            var grid = new Grid
            {
                Padding = new Thickness(15, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            grid.Children.Add(_titleLabel, 0, 0);
            grid.Children.Add(_navigationLabel, 1, 0);
            Content = grid;
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PageSubtitleView)bindable;
            // For Title "Donors" with IsRequired true the label reads "Donors *"; a null Title
            // with IsRequired true still gives " *".
            view._titleLabel.Text = view.IsRequired ? view.Title + " *" : view.Title;
        }

        /// <summary>
        /// Any non-null command shows the arrow, even one whose CanExecute is false; setting the
        /// command back to null hides the arrow.
        /// </summary>
        private static void OnNavigationCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PageSubtitleView)bindable)._navigationLabel.IsVisible = newValue != null;
        }
    }
}
