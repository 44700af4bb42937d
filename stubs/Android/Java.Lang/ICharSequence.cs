// Stands in for Java.Lang.ICharSequence (Mono.Android): java.lang.CharSequence.
namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
