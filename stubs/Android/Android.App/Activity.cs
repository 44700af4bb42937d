// Stands in for Android.App.Activity (Mono.Android): the lifecycle callbacks the phone stand-in calls, each with
// Android's default behaviour.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        public Activity()
        {
            Window = new Window();
        }

        /// <summary>
        /// The intent that started the activity; a later intent reaches OnNewIntent and does not replace it.
        /// </summary>
        public virtual Intent Intent { get; set; }

        public virtual Window Window { get; }

        /// <summary>
        /// Nothing holds the input focus: the stand-in has no native views.
        /// </summary>
        public virtual View CurrentFocus => null;

        public bool IsFinishing { get; private set; }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// Android's default: back leaves (finishes) the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnUserInteraction()
        {
        }

        /// <summary>
        /// Android's default: a touch going down counts as user interaction; no native view consumes the event.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down)
            {
                OnUserInteraction();
            }

            return false;
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}
