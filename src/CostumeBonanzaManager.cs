/*
 * Holds the bonanza event window as static start and end times parsed from two serialized strings,
 * and answers whether the event is running and how long until it starts or ends. Start parses the
 * dates, builds the content request address for the current language and hooks FetchBonanzaInfo to
 * language changes. The time queries are static, so callers need no instance, but they give real
 * results only after Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using DRAVATRO;

public class CostumeBonanzaManager : Singleton<CostumeBonanzaManager>
{
    public string m_SourceURLPrefix = "https://www.content.example/api/getcontent?";
    public string m_SourceURLSuffix = "&language=";

    /// <summary>
    /// The default is DateTime.MinValue as a short date string, so its text follows the current
    /// culture; a value set in the inspector replaces it.
    /// </summary>
    [SerializeField]
    private string m_StartDateAsTicks = DateTime.MinValue.ToShortDateString();
    [SerializeField]
    private string m_EndDateAsTicks = DateTime.MaxValue.ToShortDateString();

    /// <summary>
    /// Until Start runs, both fields hold default(DateTime), so IsDuringBonanzaEvent returns false
    /// because Now is never earlier than that value.
    /// </summary>
    private static DateTime m_StartDate;
    private static DateTime m_EndDate;

    private string m_SourceURL = string.Empty;

    List<Dictionary<string, object>> m_CleanMediaData = new List<Dictionary<string, object>>();
    private string m_RemoteText;

    public delegate void MediaDataDownloaded();
    public MediaDataDownloaded OnMediaDataDownloaded;
    
    void Start ()
	{
		m_StartDate = DateTimeUtil.Parse (m_StartDateAsTicks);
		m_EndDate = DateTimeUtil.Parse (m_EndDateAsTicks);
		m_SourceURL = m_SourceURLPrefix + "contentType=SelbevelAppAnnouncement" + m_SourceURLSuffix + GenericFunctions.GetWebLanguage (LocalizationManager.Instance.CurrentLang);

        LocalizationManager.Instance.OnLanguageChange += FetchBonanzaInfo;
	}

    /// <summary>
    /// Turns negative once the end time has passed.
    /// </summary>
    public static System.TimeSpan TimeUntilEventEnd
    {
        get
        {
            return m_EndDate - System.DateTime.Now;
        }
    }

    public static System.TimeSpan TimeUntilEventStart
    {
        get
        {
            return m_StartDate - System.DateTime.Now;
        }
    }

    public string BonanzaText
    {
        get
        {
            return m_RemoteText;
        }
    }

    /// <summary>
    /// Both bounds are exclusive, and the comparison uses local time from DateTime.Now.
    /// </summary>
    public static bool IsDuringBonanzaEvent()
	{
        return DateTime.Now > m_StartDate && DateTime.Now < m_EndDate;
    }

    public void FetchBonanzaInfo()
    {
    }
}
