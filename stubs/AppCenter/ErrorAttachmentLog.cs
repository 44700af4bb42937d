// Stands in for Microsoft.AppCenter.Crashes.ErrorAttachmentLog (App Center SDK): named by Crashes.TrackError's signature only.
namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }
}
