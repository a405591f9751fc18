/*
 * Exposes sync, state-change and file IO events, plus query and file methods, for a cloud storage
 * service. In the code here, each file, sync and availability method returns false or an empty
 * list. IsSynching reports a flag that starts false, and GetCurrentState returns the stored state
 * field.
 */
using UnityEngine;

namespace DRAVATRO
{
    public class iCloudManager : Singleton<iCloudManager>
    {
        public event iCloud.CloudSyncState mo_CloudSyncEvent;
        public event iCloud.CloudStateChangedCB mo_CloudStateChangeEvent;
        public event iCloud.CloudFileIOCB mo_CloudFileIOEvent;

        iCloud.ResolveConflictCB mo_ConflictCallback;
        iCloud.CloudState mo_CurrentCloudState;

        bool mb_Syching = false;

        /// <summary>
        /// Returns false for a null callback, and also returns false otherwise.
        /// </summary>
        public bool Init(iCloud.ResolveConflictCB ao_ConflictCB)
        {
            if (ao_ConflictCB == null)
                return false;

            return false;
        }

        public bool IsiCloudAvailable()
        {
            return false;
        }

        public bool IsReady()
        {
            return false;
        }

        public string[] GetFileList()
        {
            return new string[0];
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

        }


        public bool SaveFile(string ao_Filename)
        {
            return false;
        }

        public bool LoadFile(string ao_Filename)
        {

            return false;
        }

        public bool DeleteFile(string ao_Filename)
        {
            return false;
        }

        public bool SyncFiles()
        {
            return false;
        }

        public iCloud.CloudState GetCurrentState()
        {
            return mo_CurrentCloudState;
        }

        public bool IsFileOnCloud(string ao_Filename)
        {
            return false;
        }

        public bool IsSynching()
        {
            return mb_Syching;
        }

        void CloudSynced(string ao_JSONString)
        {
         
        }

        void FileStateChangedFromCloud(string ao_JSONString)
        {
            
            
        }

        void CloudStateChanged(string ao_JSONString)
        {
            
        }

        void Conflict(string ao_JSONString)
        {
            
        }

        void FileIO(string ao_JSONString)
        {
        }

    }
}
