// Stands in for Android.Content.TrimMemory (Mono.Android): the levels ComponentCallbacks2.onTrimMemory reports.
namespace Android.Content
{
    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80
    }
}
