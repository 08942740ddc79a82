// Stand-in for the client's analytics service, which can't be had here: it keeps what it is sent.
using System.Collections.Generic;

namespace Unity.Licensing.Client.Analytics
{
    public static class LicensingClientAnalytics
    {
        public static readonly List<string> IpcErrors = new List<string>();

        public static void SendIpcError(string message) => IpcErrors.Add(message);
    }
}
