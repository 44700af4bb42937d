// Stands in for Android.Views.IViewParent (Mono.Android): what holds a view.
namespace Android.Views
{
    public interface IViewParent
    {
        IViewParent Parent { get; }
    }
}
