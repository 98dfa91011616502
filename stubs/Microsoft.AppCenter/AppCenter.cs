// Stand-in for the Microsoft.AppCenter Analytics and Crashes SDKs, which are not served here and
// have no service to report to. Each call is written as one line to standard error and kept in Log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>The last lines reported (at most 100), oldest first.</summary>
    public static class AppCenterLog
    {
        static readonly List<string> _lines = new List<string>();

        public static IReadOnlyList<string> Lines { get { lock (_lines) return _lines.ToArray(); } }

        internal static void Write(string line)
        {
            lock (_lines)
            {
                _lines.Add(line);
                if (_lines.Count > 100) _lines.RemoveAt(0);
            }
            Console.Error.WriteLine(line);
        }

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenterLog.Write("[AppCenter] event: " + name + AppCenterLog.Format(properties));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AppCenterLog.Write("[AppCenter] error: " + exception?.GetType().FullName + ": " + exception?.Message + AppCenterLog.Format(properties));
    }
}
