// Stands in for Android.Content.Intent (Mono.Android): the activity it is meant for and its string extras.
using System;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        private readonly Android.OS.Bundle _extras = new Android.OS.Bundle();

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>
        /// Stand-in for the intent's component: the activity class it starts.
        /// </summary>
        public Type ComponentType { get; }

        /// <summary>
        /// A copy of the extras, as Android hands out.
        /// </summary>
        public Android.OS.Bundle Extras => new Android.OS.Bundle(_extras);

        public Intent PutExtra(string name, string value)
        {
            _extras.PutString(name, value);
            return this;
        }

        public bool HasExtra(string name)
        {
            return _extras.ContainsKey(name);
        }

        public string GetStringExtra(string name)
        {
            return _extras.GetString(name);
        }

        internal void ReplaceExtras(Intent other)
        {
            _extras.Clear();
            _extras.PutAll(other._extras);
        }
    }
}
