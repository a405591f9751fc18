using System.Collections.Generic;

namespace DRAVATRO
{
	/// <summary>
	/// Settings of the native plug-ins for this build's platform (ApplicationSettings), by plug-in
	/// and key. A key that is not set gives "".
	/// </summary>
	public class PluginPlatformData
	{
		#region Member variables
		private static PluginPlatformData ms_Instance = null;

		private Dictionary<string, Dictionary<string, string>> m_Data = new Dictionary<string, Dictionary<string, string>>();
		#endregion

		#region Properties
		public static PluginPlatformData Instance
		{
			get
			{
				if (ms_Instance == null)
				{
					ms_Instance = new PluginPlatformData();
				}
				return ms_Instance;
			}
		}
		#endregion

		#region Initialization
		private PluginPlatformData()
		{
			// Push notifications: alerts, sounds and badges on; device tokens go to the game
			// server's main.php.
			Dictionary<string, string> l_CoreFunctionalities = new Dictionary<string, string>();
			l_CoreFunctionalities.Add("PushNotif_Alerts", "true");
			l_CoreFunctionalities.Add("PushNotif_Sounds", "true");
			l_CoreFunctionalities.Add("PushNotif_Badges", "true");
			l_CoreFunctionalities.Add("PushNotif_Server", ApplicationSettings.GetMainServerURL());
			m_Data.Add("Galdavo_CoreFunctionalities", l_CoreFunctionalities);
		}
		#endregion

		#region Public Methods
		public string GetData(string i_Plugin, string i_Key)
		{
			Dictionary<string, string> l_Plugin;
			string l_Value;
			if (i_Plugin != null && i_Key != null
				&& m_Data.TryGetValue(i_Plugin, out l_Plugin)
				&& l_Plugin.TryGetValue(i_Key, out l_Value))
			{
				return l_Value;
			}
			return string.Empty;
		}
		#endregion
	}
}
