// Stands in for Android.Content.ContextWrapper (Mono.Android): base of Application, Service and Activity.
namespace Android.Content
{
    public class ContextWrapper : Context
    {
        public override void SetTheme(int resid)
        {
        }
    }
}
