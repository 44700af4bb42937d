// Stands in for Firebase.FirebaseApp (Xamarin.Firebase.Common): the default Firebase app of the process.
namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; } = new FirebaseApp();
    }
}
