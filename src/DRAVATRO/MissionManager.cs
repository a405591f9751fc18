/*
 * Keeps a fixed number of active mission slots, feeds progress reports to them and replaces
 * finished missions with random ones from per-tier pools. Slots hold indices into m_SaveMissions,
 * the per-save copies of the inspector list m_InitialMissions, and -1 marks an empty slot.
 * ResetData builds the copies, the pools and a fresh set of slots; LoadGame restores them from a
 * stream. Both of these, together with SaveGame, are registered with SaveGameManager in Start
 * under the type name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DRAVATRO.Missions;
using DRAVATRO.Localization;
using DRAVATRO.Serialization;

namespace DRAVATRO 
{
	public class MissionManager : Singleton<MissionManager> 
	{
		#region Member variables
		/// <summary>
		/// Slot count; the loops below index m_CurrentMissions from 0 up to this value, so the
		/// array must be at least this long.
		/// </summary>
		public int m_NbCurrentMissions = 3;
		public List<MissionInfo> m_InitialMissions = new List<MissionInfo>();
	
		[HideInInspector] public int[] m_CurrentMissions;
		public bool m_UseLocalisation;
		private List<MissionInfo> m_SaveMissions;
		/// <summary>
		/// Missions not yet handed out, keyed by tier as an int; GetNewMission drops a tier's key
		/// once its list is empty.
		/// </summary>
		private Dictionary<int, List<MissionInfo>> m_TierMissions = new Dictionary<int, List<MissionInfo>>();
		/// <summary>
		/// Tier being drawn from; GetMissionList moves it upward past tiers with no pool, and it is
		/// saved with the game.
		/// </summary>
		public int m_CurrentTier;
		public event MissionCompleted m_MissionCompletedCallback;

		public bool m_Sorted;
		public bool m_SortbyType;
		#endregion

		#region Intialization
		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
            base.Awake();
		}
		void Start()
		{
			// The type-name key registered here is the same one that Reset and
			// Reset(MissionTypeID.ID) pass to SaveGameManager.
			SaveGameManager.Instance.Register(GetType().ToString(),
												new DRAVATRO.SaveGame.RegisteredGameData.Load(LoadGame),
												new DRAVATRO.SaveGame.RegisteredGameData.Save(this.SaveGame),
												new DRAVATRO.SaveGame.RegisteredGameData.Reset(ResetData));
		}
		#endregion

		#region Public Methods
		//Call in the options manager to reset data
		public void Reset()
		{
			SaveGameManager.Instance.ResetSaveGame(GetType().ToString());
		}

		/// <summary>
		/// Puts every slotted mission that is not yet completed back to its initial value, then
		/// writes the save.
		/// </summary>
		public void Reset(MissionTypeID.ID i_Type)
		{
			InternalResetLevelMissions();
			SaveGameManager.Instance.WriteSaveGame(GetType().ToString());
		}

		/// <summary>
		/// Only empties slots that hold completed missions; UpdateCurrentMissions refills them.
		/// </summary>
		public void RemoveCompletedMission()
		{
			for(int i = 0; i < m_NbCurrentMissions; ++i)
			{
				if (m_CurrentMissions[i] != -1 && m_SaveMissions[m_CurrentMissions[i]].m_Unlocked)
				{  					
					m_CurrentMissions[i] = -1; 
				} 
			}
		}

		public void Notify(MissionTypeID.ID i_Type, float i_Value)
		{
			InternalNotify(i_Type, i_Value);
		}
		public void Notify(MissionTypeID.ID i_Type, int i_Value)
		{
			InternalNotify(i_Type, i_Value);
		}

		public void UpdateCurrentMissions()
		{
			InternalSelectRandomMission();
		}

		public string GetMissionName(int i_Index)
		{
			// A negative index, such as an empty slot's -1, also gets the placeholder text.
			if(i_Index < 0 || i_Index >= m_SaveMissions.Count) return "NULL MISSION :-(";
			return m_UseLocalisation?LocalizationManager.Instance.GetString(m_SaveMissions[i_Index].m_Name):m_SaveMissions[i_Index].m_Name;
		}

		public string GetMissionDescription(int i_Index)
		{
			if(i_Index >= m_SaveMissions.Count) return "NULL MISSION :-(";
			return m_UseLocalisation?LocalizationManager.Instance.GetString(m_SaveMissions[i_Index].m_Description):m_SaveMissions[i_Index].m_Description;
		}

		public bool IsMissionCompleted(int i_Index)
		{
			if(i_Index >= m_SaveMissions.Count) return false;
			return m_SaveMissions[i_Index].m_Unlocked;
		}
		#endregion

		#region Private Methods
		#region Notification
		/// <summary>
		/// Only slots whose mission type matches are updated. UpdateValue also returns true for a
		/// mission that is already unlocked, so the callback fires again on every matching report
		/// until the slot is cleared.
		/// </summary>
		private void InternalNotify (MissionTypeID.ID i_Type, float i_Value)
		{
			for (int i = 0; i < m_NbCurrentMissions; ++i)
			{
				int _index = m_CurrentMissions[i];
				if (_index == -1 || m_SaveMissions[_index].m_Type != i_Type)
					continue;

				MissionInfo _info = m_SaveMissions[_index];
				bool _unlocked = _info.UpdateValue(i_Value);
				if(_unlocked && m_MissionCompletedCallback != null)
					m_MissionCompletedCallback(	m_UseLocalisation? LocalizationManager.Instance.GetString(_info.m_Name) : _info.m_Name, 
												m_UseLocalisation? LocalizationManager.Instance.GetString(_info.m_Description) : _info.m_Description);
			}
		}
		#endregion
		
		#region ResetMission
		/// <summary>
		/// Skips empty slots and completed missions, so completed progress is kept.
		/// </summary>
		private void InternalResetLevelMissions()
		{
			foreach (int _index in m_CurrentMissions)
			{
				if (_index < 0)
					continue;

				if (m_SaveMissions[_index].m_Unlocked)
					continue;

				m_SaveMissions[_index].Reset();
			}
		}

		#endregion

		#region SelectNewMission
		/// <summary>
		/// Moves unfinished missions to the front and fills the rest. Example with three slots: [4,
		/// -1, 7] where 4 is completed becomes [7, -1, -1], then two new missions are drawn.
		/// </summary>
		private void InternalSelectRandomMission()
		{
			int[] _unlockMission= new int[m_NbCurrentMissions];
			
			int j = 0;
			while(j < m_NbCurrentMissions)
				_unlockMission[j++] = -1;
			
			int _index = 0;
			foreach (int _i in m_CurrentMissions)
			{				
				if (_i == -1 || m_SaveMissions[_i].m_Unlocked)
					continue;

				_unlockMission[_index++] = _i;
			}
			
			m_CurrentMissions = _unlockMission;
			
			for (int i = 0; i < m_NbCurrentMissions; ++i)
			{
				if (m_CurrentMissions[i] == -1)
				{
					// GetNewMission returns -1 when no pool is left, so the slot then stays empty.
					m_CurrentMissions[i] = GetNewMission();
				}
			}
		}

		/// <summary>
		/// Picks a random pooled mission from the current tier and takes it out of the pool.
		/// m_InUsed is set so that LoadGame leaves it out of the rebuilt pools.
		/// </summary>
		private int GetNewMission()
		{
			List<MissionInfo> _missionList = GetMissionList();
			if(_missionList == null)
				return -1;

			// The int overload of Random.Range excludes its upper bound, so the index lies in 0 to
			// Count - 1.
			MissionInfo _info = _missionList[Random.Range(0, _missionList.Count)];
			_missionList.Remove(_info);
			if(_missionList.Count == 0)
				m_TierMissions.Remove(m_CurrentTier);
			
			_info.m_InUsed = true;
			
			return _info.m_Index;
		}

		private List<MissionInfo> GetMissionList()
		{
			int[] _tiers = System.Enum.GetValues(typeof(MissionTierID.ID)) as int[];
			int _maxTier = _tiers[_tiers.Length-1];
			// Returns the first tier with a pool, starting at m_CurrentTier; returns null once
			// m_CurrentTier reaches the last MissionTierID.ID value.
			while(m_CurrentTier < _maxTier)
			{
				if(m_TierMissions.ContainsKey(m_CurrentTier))
					return m_TierMissions[m_CurrentTier];
				++m_CurrentTier;
			}
			return null;
		}
		#endregion
	
		#region SaveGame
		/// <summary>
		/// Builds fresh copies from m_InitialMissions, each indexed by its list position, and puts
		/// all of them in the tier pools.
		/// </summary>
		public void ResetData()
		{
			if(m_SaveMissions != null) m_SaveMissions.Clear();
			m_SaveMissions = null;
			
			m_SaveMissions = new List<MissionInfo>();
			m_TierMissions.Clear();
			for(int i=0; i<m_InitialMissions.Count; ++i)
			{
				// The pool and m_SaveMissions share the same copy, so the in-use flag reaches
				// the saved entry.
				MissionInfo _copyInfo = new MissionInfo(m_InitialMissions[i]);
				_copyInfo.m_Index = i;
				m_SaveMissions.Add(_copyInfo);
				
				if(!m_TierMissions.ContainsKey((int)_copyInfo.m_Tier))
					m_TierMissions.Add((int)_copyInfo.m_Tier, new List<MissionInfo>());
				// Pool entries are added to tier lists cleared above.
				m_TierMissions[(int)_copyInfo.m_Tier].Add(_copyInfo);
			}
			
			// Every slot starts empty and drawing restarts at tier 0, so all slots are filled from
			// the lowest tier that has missions.
			m_CurrentMissions = new int[m_NbCurrentMissions];
			for(int i=0; i<m_CurrentMissions.Length; ++i)
				m_CurrentMissions[i] = -1;
			m_CurrentTier = 0;
			InternalSelectRandomMission();
		}

		/// <summary>
		/// The write order here must match the read order in LoadGame.
		/// </summary>
		public void SaveGame(BinaryWriter ao_OutputStream) 
		{
			DravatroSerializerClass<List<MissionInfo>, MissionInfo>.Write(ao_OutputStream, m_SaveMissions);
			DravatroSerializer<int[]>.Write(ao_OutputStream, m_CurrentMissions);
			DravatroSerializer<int>.Write(ao_OutputStream, m_CurrentTier);
		}

		public void LoadGame(BinaryReader ao_InputStream) 
		{
			if(m_SaveMissions != null) m_SaveMissions.Clear();
			m_SaveMissions = null;
			
			DravatroSerializerClass<List<MissionInfo>, MissionInfo>.Read(ao_InputStream, out m_SaveMissions);			
			DravatroSerializer<int[]>.Read(ao_InputStream, ref m_CurrentMissions);
			DravatroSerializer<int>.Read(ao_InputStream, ref m_CurrentTier);
			
			// Missions added after the save was made are appended and get their list position
			// as index.
			if(m_SaveMissions.Count < m_InitialMissions.Count)
			{
				// Example: a save with 5 missions and an inspector list of 7 gets copies of
				// entries 5 and 6, with indices 5 and 6.
				for(int i=m_SaveMissions.Count; i<m_InitialMissions.Count; ++i)
				{
					MissionInfo _newInfo = new MissionInfo(m_InitialMissions[i]);
					_newInfo.m_Index = i;
					m_SaveMissions.Add(_newInfo);
				}
			}
			
			// Only missions that are neither completed nor already handed out go back into the
			// pools.
			foreach(MissionInfo _info in m_SaveMissions)
			{
				if(_info.m_Unlocked || _info.m_InUsed)
					continue;
	
				if(!m_TierMissions.ContainsKey((int)_info.m_Tier))
					m_TierMissions.Add((int)_info.m_Tier, new List<MissionInfo>());
				m_TierMissions[(int)_info.m_Tier].Add(_info);
			}
		}
		#endregion
		#endregion
	}
}
