// Stands in for Microsoft.AppCenter.Crashes.Crashes (App Center SDK): each reported error is written to the log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var details = properties == null ? string.Empty : " " + string.Join("; ", properties.Select(p => $"{p.Key}={p.Value}"));
            Trace.WriteLine($"AppCenter: TrackError {exception?.GetType().Name}: {exception?.Message}{details}".Replace(Environment.NewLine, " "));
        }
    }
}
