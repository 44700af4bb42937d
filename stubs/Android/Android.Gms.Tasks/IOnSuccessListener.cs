// Stands in for Android.Gms.Tasks.IOnSuccessListener (Xamarin.GooglePlayServices.Tasks).
namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }
}
