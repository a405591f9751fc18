/*
 * Switches the game's language when the button fires. After the base event runs, it sets the
 * current thread's culture from a fixed code-to-culture table and stores the code in the
 * localization manager. It then has each active Localize object found in the scene re-read its
 * text, and finally closes the language selection popup.
 */
using System.Globalization;
using System.Threading;
using DRAVATRO;
using DRAVATRO.Localization;
using UnityEngine;
using DRAVATRO.UI;

public class LanguageSelectionButton : EventButton
{
    public LanguageCode m_LanguageCode = LanguageCode.EN;

    public override void CallEvent()
    {
        base.CallEvent();

        Thread.CurrentThread.CurrentCulture = new CultureInfo(GetCultureInfoName());
        Singleton<LocalizationManager>.Instance.CurrentLang = m_LanguageCode;

        // This runs after CurrentLang is updated, so each Relocalize call sees the newly chosen
        // language.
        Localize[] localizedMessages = FindObjectsOfType<Localize>();
        for (int i = 0; i < localizedMessages.Length; ++i)
        {
            localizedMessages[i].Relocalize();
        }

        Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LanguageSelectionPopup).Close(false);
    }

    private string GetCultureInfoName()
    {
        // Codes not listed here, including EN, fall back to en-US, and CA maps to es-ES.
        switch (m_LanguageCode)
        {
            case LanguageCode.ES:
                return "es-MX";
            case LanguageCode.JA:
                return "ja-JP";
            case LanguageCode.FR:
                return "fr-FR";
            case LanguageCode.PT:
                return "pt-BR";
            case LanguageCode.ZH:
                return "zh-CN";
            case LanguageCode.PL:
                return "pl-PL";
            case LanguageCode.RU:
                return "ru-RU";
            case LanguageCode.CA:
                return "es-ES";
            case LanguageCode.NL:
                return "nl-NL";
            case LanguageCode.IT:
                return "it-IT";
            case LanguageCode.DE:
                return "de-DE";
            default:
                return "en-US";
        }
    }
}
