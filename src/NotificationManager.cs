/*
 * Exposes two notification methods on a singleton; both bodies are empty, so calls have no effect.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using DRAVATRO;

public class NotificationManager : DRAVATRO.Singleton<NotificationManager>
{

    public void RegisterForNotifications()
    {
    }
    public void RefreshDailyNotification()
    {
    }
}
