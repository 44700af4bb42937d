// Stands in for Firebase.Installations.FirebaseInstallations (Xamarin.Firebase.Installations): the app
// installation's Firebase id.
using System;
using Android.Gms.Tasks;

namespace Firebase.Installations
{
    public class FirebaseInstallations : Java.Lang.Object
    {
        private static readonly FirebaseInstallations _instance = new FirebaseInstallations();

        // A Firebase installation id: 22 characters of URL-safe base64, new for each run of the device.
        internal static readonly string Id = Convert.ToBase64String(Guid.NewGuid().ToByteArray())
            .Substring(0, 22).Replace('+', '-').Replace('/', '_');

        public static FirebaseInstallations GetInstance(FirebaseApp app)
        {
            return _instance;
        }

        public Task GetId()
        {
            return new Task(new Java.Lang.JavaString(Id));
        }
    }
}
