using UnityEngine;

namespace DRAVATRO
{
	/// <summary>
	/// Scene singleton: one live component of type T. Managers are placed in scenes; Awake
	/// registers the instance, and a second one is destroyed as a duplicate. Instance returns the
	/// registered one, else the first active T found in the loaded scenes, else a new GameObject
	/// named after T holding a fresh T. Derived classes set m_DontDestroyOnLoad before calling
	/// base.Awake() to keep their object across scene loads.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		#region Member variables
		/// <summary>
		/// Per T (each closed generic type has its own). Read once, in Awake.
		/// </summary>
		public static bool m_DontDestroyOnLoad = false;

		private static T ms_Instance = null;
		/// <summary>
		/// True once the registered instance has been destroyed, until another one registers.
		/// </summary>
		private static bool ms_Destroyed = false;
		#endregion

		#region Properties
		/// <summary>
		/// Never null: a missing instance is looked up, then created. Teardown code that must not
		/// create one checks Exists() or IsDestroyed() first.
		/// </summary>
		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so it is replaced as well.
				if (ms_Instance == null)
				{
					T[] l_Found = FindObjectsOfType<T>();
					if (l_Found.Length > 0)
					{
						ms_Instance = l_Found[0];
					}
					else
					{
						GameObject l_Object = new GameObject();
						l_Object.name = typeof(T).Name;
						// AddComponent runs Awake at once, which registers the new component.
						ms_Instance = l_Object.AddComponent<T>();
					}
				}
				return ms_Instance;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// True while a registered instance is alive. Does not look up or create one.
		/// </summary>
		public static bool Exists()
		{
			return ms_Instance != null;
		}

		/// <summary>
		/// True after the registered instance was destroyed and before another one registered.
		/// False when no instance was ever registered.
		/// </summary>
		public static bool IsDestroyed()
		{
			return ms_Destroyed;
		}
		#endregion

		#region Unity methods
		public virtual void Awake()
		{
			if (ms_Instance != null && !ReferenceEquals(ms_Instance, this))
			{
				// Another instance already runs (for example one kept across scene loads): this
				// object is the duplicate.
				Destroy(gameObject);
				return;
			}

			ms_Instance = this as T;
			ms_Destroyed = false;

			if (m_DontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public virtual void OnDestroy()
		{
			// A destroyed duplicate leaves the registered instance in place.
			if (ReferenceEquals(ms_Instance, this))
			{
				ms_Instance = null;
				ms_Destroyed = true;
			}
		}
		#endregion
	}
}
