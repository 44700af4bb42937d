// Stands in for Microsoft.AppCenter.AppCenter (App Center SDK core): what the app hands it is written to the log.
using System;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Trace.WriteLine($"AppCenter: Start services={string.Join(",", (services ?? new Type[0]).Select(s => s.Name))}");
        }

        public static void SetUserId(string userId)
        {
            Trace.WriteLine($"AppCenter: SetUserId {userId}");
        }
    }
}
