// Stands in for Android.Views.MotionEvent (Mono.Android): a touch, as the phone stand-in makes it.
namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            RawX = x;
            RawY = y;
        }

        public MotionEventActions Action { get; }

        /// <summary>
        /// Screen coordinates of the touch.
        /// </summary>
        public float RawX { get; }

        public float RawY { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent(action, x, y);
        }
    }
}
