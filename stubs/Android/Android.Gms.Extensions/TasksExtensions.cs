// Stands in for Android.Gms.Extensions.TasksExtensions (Xamarin.GooglePlayServices.Tasks): awaiting a Play services task.
using System.Runtime.CompilerServices;

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
        }
    }
}
