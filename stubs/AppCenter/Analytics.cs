// Stands in for Microsoft.AppCenter.Analytics.Analytics (App Center SDK): each tracked event is written to the log.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join("; ", properties.Select(p => $"{p.Key}={p.Value}"));
            Trace.WriteLine($"AppCenter: TrackEvent {name}{details}");
        }
    }
}
