using Firebase.Analytics;
using Firebase.Extensions;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BestHTTP;
using UnityEngine.Networking;
using Newtonsoft.Json;
using DRAVATRO;
using ScriptableDataSystem;

/// <summary>
/// Both methods currently have empty bodies.
/// </summary>
public class NotificationManager : DRAVATRO.Singleton<NotificationManager>
{

    public void RegisterForNotifications()
    {
    }
    public void RefreshDailyNotification()
    {
    }
}
