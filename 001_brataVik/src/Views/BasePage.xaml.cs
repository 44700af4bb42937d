/*
 * A page base class that exposes bindable header texts, a header tap command and offline and
 * training flags for its markup to show. A non-empty sub-header reveals a second title row and its
 * info icon. While the page is on screen it follows the device's connectivity and keeps IsOffline
 * current.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(
                nameof(HeaderText),
                typeof(string),
                typeof(BasePage),
                null,
                BindingMode.OneWay);

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// The propertyChanged callback lets the layout react whenever SubHeaderText gets a new
        /// value, including through a binding.
        /// </summary>
        public static readonly BindableProperty SubHeaderTextProperty =
            BindableProperty.Create(
                nameof(SubHeaderText),
                typeof(string),
                typeof(BasePage),
                null,
                BindingMode.OneWay,
                propertyChanged: OnSubHeaderTextChanged);

        public string SubHeaderText
        {
            get => (string)GetValue(SubHeaderTextProperty);
            set => SetValue(SubHeaderTextProperty, value);
        }

        /// <summary>
        /// This stays at its default of false until OnAppearing reads the real network state.
        /// </summary>
        public static readonly BindableProperty IsOfflineProperty =
            BindableProperty.Create(
                nameof(IsOffline),
                typeof(bool),
                typeof(BasePage),
                false,
                BindingMode.OneWay);

        public bool IsOffline
        {
            get => (bool)GetValue(IsOfflineProperty);
            set => SetValue(IsOfflineProperty, value);
        }

        public static readonly BindableProperty IsTrainingProperty =
            BindableProperty.Create(
                nameof(IsTraining),
                typeof(bool),
                typeof(BasePage),
                false,
                BindingMode.OneWay);

        public bool IsTraining
        {
            get => (bool)GetValue(IsTrainingProperty);
            set => SetValue(IsTrainingProperty, value);
        }

        public static readonly BindableProperty HeaderTextTapGestureCommandProperty =
            BindableProperty.Create(
                nameof(HeaderTextTapGestureCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(BasePage),
                null,
                BindingMode.OneWay);

        public System.Windows.Input.ICommand HeaderTextTapGestureCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(HeaderTextTapGestureCommandProperty);
            set => SetValue(HeaderTextTapGestureCommandProperty, value);
        }

        public BasePage() =>
            InitializeComponent();

        /// <summary>
        /// The cast also holds for subclasses, because this property is registered on BasePage.
        /// </summary>
        static void OnSubHeaderTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var basePage = (BasePage)bindable;

            // Setting "Details" gives PrimaryTitle a row span of 1 and shows SecondaryTitle and
            // its icon. Null or "" changes nothing, so items shown earlier stay visible after the
            // text is cleared.
            if (!string.IsNullOrEmpty((string)newValue))
            {
                Grid.SetRowSpan(basePage.PrimaryTitle, 1);
                basePage.SecondaryTitle.IsVisible = true;
                basePage.SecondaryTitleInfoIcon.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is subscribed before the current state is read, so a change that arrives
            // after the read still updates IsOffline.
            Connectivity.ConnectivityChanged += ConnectivityChanged;
            IsOffline = Connectivity.NetworkAccess != NetworkAccess.Internet;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Connectivity.ConnectivityChanged is a static event. Without this removal the page
            // would stay referenced, and each later OnAppearing would add one more handler.
            Connectivity.ConnectivityChanged -= ConnectivityChanged;
        }

        /// <summary>
        /// Any access level other than Internet counts as offline, including ConstrainedInternet,
        /// Local and Unknown.
        /// </summary>
        void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e) =>
            IsOffline = e.NetworkAccess != NetworkAccess.Internet;
    }
}
