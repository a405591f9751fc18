using UnityEngine;



namespace DRAVATRO
{
	namespace ApplicationSetting
	{
		public enum Platform
		{
			Platform_Editor,
			Platform_iOS,
			Platform_AppleTV,
			Platform_Android,
			Platform_Arcade,
			Platform_WebGL,

			/// <summary>
			/// Sentinel after the real platforms, so its value equals the platform count; new
			/// platforms go above it.
			/// </summary>
			Platform_Last,
		};

		public enum PlatformType
		{
			Type_None,
			Type_Android_Google,
			Type_Android_Amazon,
			Type_Android_Samsung,

			/// <summary>
			/// Sentinel equal to the number of store variants; keep it last.
			/// </summary>
			Type_Last,
		};
	}

	/// <summary>
	/// Build-time settings of this build: the Google Play Android build.
	/// </summary>
	public static class ApplicationSettings
	{
		#region Member variables
		private const ApplicationSetting.Platform PLATFORM = ApplicationSetting.Platform.Platform_Android;
		private const ApplicationSetting.PlatformType PLATFORM_TYPE = ApplicationSetting.PlatformType.Type_Android_Google;
		private const string BUNDLE_ID = "com.example.mysterygame";
		private const string BUNDLE_NAME = "MysteryGame";
		/// <summary>
		/// The game server (save.php, main.php); ends with "/" so a script name can be appended.
		/// </summary>
		private const string MAIN_SERVER_URL = "https://gameserver.example/";
		private const string VERSION = "1.0";
		#endregion

		#region Public Methods
		public static ApplicationSetting.Platform GetPlatform()
		{
			return PLATFORM;
		}

		public static ApplicationSetting.PlatformType GetPlatformType()
		{
			return PLATFORM_TYPE;
		}

		/// <summary>
		/// The store's id of the app; on Google Play it is the package name.
		/// </summary>
		public static string GetMarketID()
		{
			return BUNDLE_ID;
		}

		public static string GetBundleID()
		{
			return BUNDLE_ID;
		}

		public static string GetBundleName()
		{
			return BUNDLE_NAME;
		}

		public static string GetMainServerURL()
		{
			return MAIN_SERVER_URL;
		}

		public static string GetSVNVersion()
		{
			return SvnVersion.Version;
		}

		public static string GetVersion()
		{
			return VERSION;
		}
		#endregion
	}
}
