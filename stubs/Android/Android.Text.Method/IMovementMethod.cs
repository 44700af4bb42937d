// Stands in for Android.Text.Method.IMovementMethod (Mono.Android): how a TextView handles taps and cursor moves.
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }
}
