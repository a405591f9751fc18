/*
 * Date helpers that replace every '.' in a date string with ':' while the current language is
 * LanguageCode.IT. Parse applies that replacement before calling DateTime.Parse, and the object
 * overloads first convert with ToString.
 */
using System;

using DRAVATRO.Localization;

/**************************************/
namespace DRAVATRO
{

/**************************************/
public static class DateTimeUtil
{
	/**************************************/
	public static string FixItalianDate( string i_Date )
	{
		// For example, "12.30" becomes "12:30" under IT and is unchanged in any other language.
		return Singleton<LocalizationManager>.Instance.CurrentLang == LanguageCode.IT ? i_Date.Replace( '.', ':' ) : i_Date;
	}
	/**************************************/
	public static string FixItalianDate( object i_Date )
	{
		return FixItalianDate( i_Date.ToString() );
	}

	/**************************************/
	public static DateTime Parse( string i_Date )
	{
		return DateTime.Parse( FixItalianDate( i_Date ) );
	}
	/**************************************/
	public static DateTime Parse( object i_Date )
	{
		return Parse( i_Date.ToString() );
	}
}

/**************************************/
}
