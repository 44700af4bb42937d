// Stands in for Android.Gms.Tasks.Task (Xamarin.GooglePlayServices.Tasks): the result of a Play services call.
// Every call here completes at once, so a task is created complete with its result.
namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public Java.Lang.Object Result { get; }

        /// <summary>
        /// The task has already succeeded, so the listener gets the result straight away.
        /// </summary>
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            listener.OnSuccess(Result);
            return this;
        }
    }
}
