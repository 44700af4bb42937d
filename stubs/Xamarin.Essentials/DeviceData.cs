// Device-side hook of the Xamarin.Essentials stand-in (not part of the real library): where the phone keeps the app's
// data and what the app hands to the phone.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    // Device-side hook of the stand-in (not part of the real library): the phone stand-in sets the data folder
    // and shows what the app hands to the phone (a link opened, a mail composed).
    public static class DeviceData
    {
        private static string _folder;

        public static string Folder            // default: full path of ".device" in the current directory; created on first use
        {
            get
            {
                var folder = _folder ?? (_folder = Path.GetFullPath(".device"));
                Directory.CreateDirectory(folder);
                return folder;
            }
            set => _folder = value == null ? null : Path.GetFullPath(value);
        }

        public static event Action<string> Handed;          // raised with one line: "link: <uri>" for Launcher/Browser, "mail: to=<...>; subject=<...>; body=<...>; attachments=<file names>" for Email.ComposeAsync

        internal static void Hand(string line) => Handed?.Invoke(line);
    }
}
