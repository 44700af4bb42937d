// Stands in for Java.Lang.String (Mono.Android): a Java string handed back as a Java.Lang.Object; internal so it
// never clashes with System.String in callers that import Java.Lang.
namespace Java.Lang
{
    internal sealed class JavaString : Object, ICharSequence
    {
        private readonly string _value;

        public JavaString(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
