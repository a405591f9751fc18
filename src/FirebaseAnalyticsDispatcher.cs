/*
 * Logs single-parameter Firebase Analytics events only after the dependency check started in Start
 * reports that dependencies are available. On devices whose model name contains "Amazon" the check
 * never runs, so every event is dropped.
 */
using Firebase;
using Firebase.Analytics;
using DRAVATRO;
using UnityEngine;

public class FirebaseAnalyticsDispatcher : Singleton<FirebaseAnalyticsDispatcher>
{
    private bool m_IsInitialized;

    void Start()
    {
        if (!SystemInfo.deviceModel.Contains("Amazon"))
        {
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                m_IsInitialized = dependencyStatus == DependencyStatus.Available;
            });
        }
    }

    public void LogEvent(string name, string parameterName, string parameterValue)
    {
        // Events logged before the asynchronous check completes are discarded, not queued.
        if (!m_IsInitialized)
            return;

        FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }
}
