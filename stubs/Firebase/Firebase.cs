// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics, Firebase.Extensions): analytics events are recorded in memory, nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available = 0,
        UnavilableDisabled = 1,
        UnavailableInvalid = 2,
        UnavilableMissing = 3,
        UnavailablePermission = 4,
        UnavailableUpdaterequired = 5,
        UnavailableUpdating = 6,
        UnavailableOther = 7,
    }

    public sealed class FirebaseApp
    {
        // Every dependency is there: the stand-in needs none.
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public sealed class LoggedEvent
        {
            public string Name;
            public Dictionary<string, string> Parameters = new Dictionary<string, string>();
        }

        // Every event logged since the process started (or the list was cleared), oldest first.
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LoggedEvent e = new LoggedEvent();
            e.Name = name;
            e.Parameters[parameterName] = parameterValue;
            lock (Events) Events.Add(e);
            UnityEngine.Host.Output?.Invoke("analytics " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}

namespace Firebase.Extensions
{
    internal static class NamespaceMarker { }
}
