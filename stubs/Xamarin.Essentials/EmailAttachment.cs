// Stands in for Xamarin.Essentials.EmailAttachment (Xamarin.Essentials): a file attached to a composed mail.
using System.IO;

namespace Xamarin.Essentials
{
    public class EmailAttachment
    {
        public EmailAttachment(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }

        public string FileName => Path.GetFileName(FullPath);
    }
}
