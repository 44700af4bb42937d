// Stands in for Java.Lang.Object (Mono.Android): the base of every Java-backed type.
namespace Java.Lang
{
    public class Object
    {
    }
}
