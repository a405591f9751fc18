/*
 * Runs a cloud sync round trip with one test file. When a sync ends, it deletes the local copy,
 * then loads the file from the cloud if it exists there, or otherwise writes a random number and
 * uploads it. Events from iCloudManager drive every step. mo_IncomingFile records a pending
 * download so that no new file is created over it, and it is cleared when IO for the test file
 * reports back. ShowOutput puts the stored number into an optional UI Text.
 */
using UnityEngine;
using DRAVATRO;
using System.IO;

namespace DRAVATRO
{
    public class iCloudExample : Singleton<iCloudExample>
    {
        string mo_CloudFilename = string.Empty;
        string mo_IncomingFile = string.Empty;

        System.Random mo_TestRand = new System.Random();

        bool mb_TouchTestEnabled = false;

        UnityEngine.UI.Text m_TextCtrl = null;

        void Start()
        {
            Singleton<iCloudManager>.Instance.mo_CloudSyncEvent += CloudSyncEvents;
            Singleton<iCloudManager>.Instance.mo_CloudStateChangeEvent += CloudState;
            Singleton<iCloudManager>.Instance.mo_CloudFileIOEvent += CloudFileIOEvent;
            // All three handlers are subscribed before Init is called, and conflicts are decided
            // by ResolveConflict.
            Singleton<iCloudManager>.Instance.Init(ResolveConflict);

            return;
        }

        void CloudSyncEvents(iCloud.SyncEvent ao_Event, string ao_Info)
        {
            if (ao_Event == iCloud.SyncEvent.END)
            {
                mo_CloudFilename = Application.persistentDataPath + "/test.dat";

                // Removing the local copy first means any file present afterwards came from the
                // cloud load or from the fresh write below.
                if (File.Exists(mo_CloudFilename))
                    File.Delete(mo_CloudFilename);

                if (Singleton<iCloudManager>.Instance.IsFileOnCloud(mo_CloudFilename))
                {
                    Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
                }
                else
                {
                    // A new file is only created when no download is pending, since
                    // FILE_WILLDOWNLOAD sets mo_IncomingFile.
                    if (string.IsNullOrEmpty(mo_IncomingFile))
                    {
                        int ai_Val = mo_TestRand.Next(1000000);
                        File.WriteAllText(mo_CloudFilename, "Random number = " + ai_Val.ToString());
                        Singleton<iCloudManager>.Instance.SaveFile(mo_CloudFilename);
                        mb_TouchTestEnabled = true;
                        ShowOutput();
                    }
                }
            }
            else if (ao_Event == iCloud.SyncEvent.FILE_UPDATE)
            {
                // Reloads on a file update only when no sync is running; during a sync, the END
                // branch does the loading.
                if (!Singleton<iCloudManager>.Instance.IsSynching())
                {
                    Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
                }
            }
            else if (ao_Event == iCloud.SyncEvent.FILE_WILLDOWNLOAD)
            {
                mo_IncomingFile = ao_Info;
            }
            else if (ao_Event == iCloud.SyncEvent.FILE_CONFLICT_RESOLVED)
            {
                Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
            }

            return;
        }

        void CloudFileIOEvent(iCloud.IOEvent ao_Event, string ao_Filename, string ao_Info)
        {
            if (ao_Filename == mo_CloudFilename)
            {
                // Any IO event for the test file clears the pending-download marker, which allows
                // a later END event to create a new file.
                if (mo_IncomingFile == mo_CloudFilename)
                    mo_IncomingFile = string.Empty;

                if (ao_Event == iCloud.IOEvent.LOAD_SUCCESS)
                {
                    mb_TouchTestEnabled = true;
                    ShowOutput();
                }
            }
        }

        void CloudState(iCloud.CloudState ao_NewState)
        {
            return;
        }

        /// <summary>
        /// Both versions are read, but the result does not depend on them: the cloud copy is always
        /// taken.
        /// </summary>
        iCloud.ConflictResolve ResolveConflict(string ao_Filename, string ao_LocalFilename, string ao_CloudFilename, iCloud.ConflictAction ao_ConflictAction)
        {
            string localStr = File.ReadAllText(ao_LocalFilename);
            string cloudStr = File.ReadAllText(ao_CloudFilename);

            return iCloud.ConflictResolve.TAKE_ICLOUD;

        }

        public void SetOutputText(UnityEngine.UI.Text ao_TextCtrl)
        {
            m_TextCtrl = ao_TextCtrl;
            ShowOutput();
        }

        void ShowOutput()
        {
            if (string.IsNullOrEmpty(mo_CloudFilename))
                return;

            if (!File.Exists(mo_CloudFilename))
                return;

            string ls_Contents = File.ReadAllText(mo_CloudFilename);
            if (m_TextCtrl != null)
            {
                // This assumes the file starts with the same prefix that CloudSyncEvents writes,
                // and strips it to show only the number.
                m_TextCtrl.text = ls_Contents.Substring("Random number = ".Length);
            }
            return;
        }

    }
}
