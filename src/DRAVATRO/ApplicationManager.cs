using UnityEngine;

namespace DRAVATRO
{
	/// <summary>
	/// Application root object, kept across scene loads. Its transform is the anchor of 3D audio
	/// (minigames move it to their scene's audio point and back to the origin).
	/// Serialized field (scenes): m_Demo (bool, the demo build: demo content only).
	/// </summary>
	public class ApplicationManager : Singleton<ApplicationManager>
	{
		#region Member variables
		public bool m_Demo = false;
		#endregion

		#region Initialization
		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The folder for files kept between runs (saves, downloaded bundles, videos), ending
		/// with "/".
		/// </summary>
		public static string GetApplicationPersistentDirectory()
		{
			return Application.persistentDataPath + "/";
		}
		#endregion
	}
}
