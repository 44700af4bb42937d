// Stands in for Xamarin.Essentials.Email (Xamarin.Essentials): a mail handed to the phone's mail app; the phone shows it
// as one line.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var to = string.Join(",", message.To ?? Enumerable.Empty<string>());
            var attachments = string.Join(",", (message.Attachments ?? Enumerable.Empty<EmailAttachment>()).Select(a => a.FileName));
            DeviceData.Hand($"mail: to={to}; subject={OneLine(message.Subject)}; body={OneLine(message.Body)}; attachments={attachments}");
            return Task.CompletedTask;
        }

        // A line break and the indentation after it become one space.
        private static string OneLine(string text) => text == null ? string.Empty : Regex.Replace(text, @"\r?\n\s*", " ");
    }
}
