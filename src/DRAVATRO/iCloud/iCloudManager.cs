/*
 * Declares the states, events and callback types for cloud storage: connection state changes, sync
 * progress, per-file save and load results, and conflict handling.
 */
using UnityEngine;

namespace DRAVATRO.iCloud
{
	public enum CloudState
	{
		NOT_READY,
		CONNECTING,
		CONNECTED,
		UNAVAILABLE
	};

	public enum IOEvent
	{
		SAVE_SUCCESS,
		SAVE_FAIL,
		LOAD_SUCCESS,
		LOAD_FAIL,
		UNKNOWN
	};

	public enum ConflictAction
	{
		NONE,
		LOADING,
		SAVING,
		DELETING,
		CREATING
	};

	public enum ConflictResolve
	{
		TAKE_ICLOUD,
		TAKE_MINE
	};

	public enum SyncEvent
	{
		START,
		FILE_UPDATE,
		FILE_UPLOADED,
		FILE_WILLDOWNLOAD,
		FILE_CONFLICT_RESOLVED,
		ERROR,
		END
	};

	public delegate void CloudStateChangedCB(CloudState ao_State);
	public delegate void CloudSyncState(SyncEvent ao_Event, string ao_Info);
	public delegate void CloudFileIOCB(IOEvent ao_IOEvent, string ao_Filename, string ao_Info);

	/// <summary>
	/// The callback's return value picks which side wins a conflict, TAKE_ICLOUD or TAKE_MINE,
	/// given both file names and the conflicting action.
	/// </summary>
	public delegate ConflictResolve ResolveConflictCB(string ao_Filename, string ao_LocalFile, string ao_iCloudFilename, ConflictAction ao_ConflictingAction);
}
