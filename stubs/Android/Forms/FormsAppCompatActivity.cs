// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts the Forms application,
// relays the back button to it and turns the activity lifecycle into Application start, sleep and resume.
using Android.OS;
using AndroidX.AppCompat.App;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private enum LifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart
        }

        private Application _application;
        private LifecycleState _previousState;
        private LifecycleState _currentState;

        /// <summary>
        /// The activity showing the application (Application.Quit finishes it).
        /// </summary>
        internal static FormsAppCompatActivity Current { get; private set; }

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.SetCurrentApplication(application);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Current = this;
            base.OnCreate(savedInstanceState);
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        /// <summary>
        /// The top modal page, or else the main page, gets the back button (an open flyout closes first)
        /// (a NavigationPage pops, a modal page leaves); if nothing handles it the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage != null)
            {
                var root = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage;
                var flyout = Presented(root);

                if (flyout != null)
                {
                    flyout.IsPresented = false;
                    return;
                }

                if (root.SendBackButtonPressed())
                    return;
            }

            base.OnBackPressed();
        }

        private static FlyoutPage Presented(Page page)
        {
            while (page != null)
            {
                if (page is FlyoutPage flyoutPage)
                {
                    if (flyoutPage.IsPresented)
                        return flyoutPage;

                    page = flyoutPage.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }

            return null;
        }

        // As Xamarin.Forms does: start after the first OnCreate/OnStart, sleep when stopped after a pause, resume when
        // started again after a restart.
        private void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;

            if (_application == null)
                return;

            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart)
                _application.SendStart();
            else if (_previousState == LifecycleState.OnRestart && _currentState == LifecycleState.OnStart)
                _application.SendResume();
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop)
                _application.SendSleep();
        }
    }
}
