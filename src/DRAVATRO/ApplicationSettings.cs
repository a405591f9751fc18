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
}
