using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DRAVATRO.SaveGame;
using DRAVATRO.Serialization;

namespace DRAVATRO
{
    //This class handles loading and saving of saved games, saves are:
    //-a backup file is also written
    //-An additional checksum is used to ensure integrity of the files
    //-The saves are "version" checked, so it requires versioning the save files, but we know if the save is from an older build
    //-If neither the save nor its backup can be loaded, the data is reset to default values and a new file is written.

    //The general flow of how to create new files is as following

    //1. In this class create a register with three callbacks:
        //read:     action to perform when reading file was successful
        //write:    action to perform when the file is written
        //reset:    action to perform if reading of file fails (trigger default values)

    //2. Create the function to read the content - as declared in read callback
    //3. Create the function to write content - as declared in write callback
    //4. Create the function to reset - as declared in reset callback

    public class SaveGameManager : Singleton<SaveGameManager> 
    {
        public string m_BackupFileExtension = ".bkg";
        public string m_SaveFileExtension = ".svg";
        public string m_SaveGameFolder = "savegame";
        public int m_FileVersion = 1; // increase this number anytime we have to cope with an completely new format of the structure
        private int m_HeaderVersion = 1; //When a new type of header is added this number also has to increase.

        private bool m_CurrentFileWasCorrupted = false;
        /// <summary>
        /// Stays true unless CreateDirectory finds the save folder missing.
        /// </summary>
        private bool m_PreviouslyHadSavegame = true;

        private Dictionary<string, RegisteredGameData> m_GameDataCallbackList;
        /// <summary>
        /// Must stay 32 characters, the length of the MD5 hex string from GetMD5HashFromFile, so
        /// the later overwrite at l_Offset fills the same space and l_HeaderOffset stays valid.
        /// </summary>
        private string m_NullChecksum = "12345678901234567890123456789012";

        /// <summary>
        /// Static, so the pending upload and its length are shared beyond a single instance.
        /// </summary>
        private static System.IO.MemoryStream ms_SaveRequestDataStream = null;
        private static long ms_SaveRequestDataLength = 0;
        private static bool ms_CorruptedDataAlreadySent = false;

        private DefaultIOProvider m_DefaultIOProvider = null;

        //Initialize all requierd variables.
        public override void Awake()
        {
            // Set before base.Awake so the base initialisation sees it.
            Singleton<SaveGameManager>.m_DontDestroyOnLoad = true;
            base.Awake();
            m_GameDataCallbackList = new Dictionary<string, RegisteredGameData>();
            m_DefaultIOProvider = new DefaultIOProvider();
            ms_CorruptedDataAlreadySent = false;
            // The first call decides HadSavegames. If the folder is missing, this run started
            // without saves.
            CreateDirectory();
        }

        public void Start ()
        {
        }

        //Remove save from save register
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Pause and focus events can still arrive after this. WriteAllData checks for null,
            // while the other public methods do not.
            m_GameDataCallbackList = null;
        }

        //Write when game was paused
        public void OnApplicationPause(bool i_Pause)
        {
            if (i_Pause)
            {
                WriteAllData();
            }
        }

        //Write when focus ended
        public void OnApplicationFocus(bool i_Focus)
        {
            if (!i_Focus)
            {
                WriteAllData();
            }
        }

        public void SaveAllData()
        {
            WriteAllData();
            // Clearing the flag after a write allows a later corruption to be reported again.
            ms_CorruptedDataAlreadySent = false;
        }

        //Returns the version number of a savegame
        public int GetCurrentFileVersion(string i_SaveID)
        {
            // Throws KeyNotFoundException for an id that was never registered.
            return m_GameDataCallbackList[i_SaveID].m_Version;
        }

        //Check if the current file being read is corrupted
        public bool IsCurrentFileCorrupted()
        {
            return m_CurrentFileWasCorrupted;
        }

        //Check if the game had savedata prior to this run.
        public bool HadSavegames()
        {
            return m_PreviouslyHadSavegame;
        }

        /// <summary>
        /// Loads straight away. A repeated id keeps the first callbacks and reads the file into
        /// them again.
        /// </summary>
        public void Register(string i_id, RegisteredGameData.Load i_load, RegisteredGameData.Save i_save, RegisteredGameData.Reset i_reset)
        {
            if (!m_GameDataCallbackList.ContainsKey(i_id))
            {
                m_GameDataCallbackList.Add(i_id, new RegisteredGameData(i_id, i_load, i_save, i_reset));
            }
            ReadData(m_GameDataCallbackList[i_id]);
        }

        //Get a list of all savegame names
        public List<string> GetAllSaveGameNames()
        {
            List<string> l_SaveGameNames = new List<string>();

            foreach (KeyValuePair<string, RegisteredGameData> l_GameData in m_GameDataCallbackList)
            {
                l_SaveGameNames.Add(l_GameData.Key);
            }

            return l_SaveGameNames;
        }

        /// <summary>
        /// Unknown ids are ignored here and in the read, reset and unregister calls.
        /// </summary>
        public void WriteSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                WriteData(m_GameDataCallbackList[i_id]);
            }
        }

        public void ReadSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                ReadData(m_GameDataCallbackList[i_id]);
            }
        }

        /// <summary>
        /// Every registered entry gets its defaults, and each one is written to disk straight away.
        /// </summary>
        public void ResetAllSaveGames()
        {
            foreach (KeyValuePair<string, RegisteredGameData> l_GameData in m_GameDataCallbackList)
            {
                InternalResetSaveGame(l_GameData.Value);
            }
        }

        public void ResetSaveGame(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                InternalResetSaveGame(m_GameDataCallbackList[i_id]);
            }
        }

        public void Unregister(string i_id)
        {
            if (m_GameDataCallbackList.ContainsKey(i_id))
            {
                m_GameDataCallbackList.Remove(i_id);
            }
        }

        //Calculate MD5 of a stream (along with offset and size)
        public string GetMD5HashFromFile(byte[] i_Buffer, long i_StartOffset, long i_size)
        {
            MD5 l_MD5Engine = new MD5CryptoServiceProvider();
            
            //Convert into a stirng builder.
            StringBuilder l_stringBuilder = new StringBuilder();

            //Compute the hash of file.
            byte[] l_resulHash = l_MD5Engine.ComputeHash(i_Buffer, (int)i_StartOffset, (int)i_size);

            // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
            // characters.
            for (int l_Index = 0; l_Index < l_resulHash.Length; l_Index++)
            {
                l_stringBuilder.Append(l_resulHash[l_Index].ToString("x2"));
            }

            return l_stringBuilder.ToString();
        }

        //Reset save game data
        private void InternalResetSaveGame(RegisteredGameData i_GameData)
        {
            //request to reset the savegame to default file.
            i_GameData.m_Reset();

            //write the default savegame to file.
            WriteData(i_GameData);
        }

        //Main read function to coordinate the reading
        private void ReadAllData()
        {
            string l_SaveGamePath = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

            if (!Directory.Exists(l_SaveGamePath))
            {
                return;
            }

            foreach (KeyValuePair<string, RegisteredGameData> l_GameData in m_GameDataCallbackList)
            {
                ReadData(l_GameData.Value);
            }
        }

        //Create directory if not exists
        private void CreateDirectory()
        {
            string l_SaveGamePath = ApplicationManager.GetApplicationPersistentDirectory() + m_SaveGameFolder;

            if (!Directory.Exists(l_SaveGamePath))
            {
                //Create directory.
                Directory.CreateDirectory(l_SaveGamePath);
                m_PreviouslyHadSavegame = false;
            }
        }

        //Main WRITE function to coordinate writing the data
        private void WriteAllData()
        {
            CreateDirectory();

            //Signal write mass start.
            IO_Provider.SignalMassWrite(true);

            if (m_GameDataCallbackList != null)
            {
                foreach (KeyValuePair<string, RegisteredGameData> l_GameData in m_GameDataCallbackList)
                {
                    WriteData(l_GameData.Value);
                }
            }

            //Signal write mass end.
            IO_Provider.SignalMassWrite(false);
        }

        private void WriteData(RegisteredGameData i_GameData)
        {
            using (MemoryStream l_TempMemstream = new MemoryStream())
            {
                using (BinaryWriter l_TempWriter = new BinaryWriter(l_TempMemstream))
                {
                    //Write where the actual game data begins
                    uint l_OffsetInit = 0xdeadbeef;
                    DravatroSerializer<uint>.Write(l_TempWriter, l_OffsetInit);

                    long l_Offset = l_TempWriter.BaseStream.Position;

                    //Prepend where the md5 string should be written
                    DravatroSerializer<string>.Write(l_TempWriter, m_NullChecksum);

                    long l_HeaderOffset = l_TempWriter.BaseStream.Position;

                    //Write out the header version
                    DravatroSerializer<int>.Write(l_TempWriter, m_HeaderVersion);

                    //Write out what registered game data it is
                    DravatroSerializer<string>.Write(l_TempWriter, i_GameData.managerId);

                    //Write out the version of the file
                    DravatroSerializer<int>.Write(l_TempWriter, m_FileVersion);

                    // The device id is the last header field. The reader reads it into l_checksum
                    // and does not compare it.
                    DravatroSerializer<string>.Write(l_TempWriter, ServerRequestManager.GetSafeDeviceID());

                    // A freshly written file is always in the current format, so the cached
                    // version is updated to match.
                    i_GameData.m_Version = m_FileVersion;
                    i_GameData.m_Save(l_TempWriter);

                    //Create a byte copy of the savegame data
                    string l_md5Checksum = GetMD5HashFromFile(l_TempMemstream.GetBuffer(), l_HeaderOffset, l_TempMemstream.Length - l_HeaderOffset);

                    //Write where the MD5 string should go.
                    l_TempMemstream.Seek(l_Offset, SeekOrigin.Begin);

                    DravatroSerializer<string>.Write(l_TempWriter, l_md5Checksum);

                    // Rewind so WriteStream sends the whole file, starting at the marker.
                    l_TempMemstream.Seek(0, SeekOrigin.Begin);

                    //============================

                    IO_Provider.WriteStream(i_GameData.managerId, m_SaveFileExtension, l_TempMemstream);
                    int l_Counter = 0;
                    const int MAX_TRIES = 3;
                    // Reads the file back and compares its MD5 with the one just computed,
                    // rewriting on a mismatch, up to MAX_TRIES passes.
                    while ((l_Counter++) < MAX_TRIES)
                    {
                        using (MemoryStream l_MemStream = IO_Provider.GetStream(i_GameData.managerId, m_SaveFileExtension))
                        {
                            string l_md5TargetChecksum = GetMD5HashFromFile(l_MemStream.GetBuffer(), l_HeaderOffset, l_MemStream.Length - l_HeaderOffset);
                            if (l_md5Checksum != l_md5TargetChecksum)
                            {
                                l_TempMemstream.Seek(0, SeekOrigin.Begin);
                                IO_Provider.WriteStream(i_GameData.managerId, m_SaveFileExtension, l_TempMemstream);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void ReadData(RegisteredGameData i_GameData)
        {
            //Try to read save file - except - try read backup - except - reset to default values
            if (!ReadSaveGame(i_GameData, m_SaveFileExtension))
            {
                if (!ReadSaveGame(i_GameData, m_BackupFileExtension))
                {
                    // Passing 100 always gets past the random gate, because Random.Range(0, 100)
                    // never exceeds 99. The other gates still apply.
                    SendSaveGameData(100, true);
                    // The flag is true only while the reset and default write run, so reset
                    // callbacks can check IsCurrentFileCorrupted.
                    m_CurrentFileWasCorrupted = true;
                    InternalResetSaveGame(i_GameData);
                    m_CurrentFileWasCorrupted = false;
                }
            }
        }

        private bool ReadSaveGame(RegisteredGameData i_GameData, string i_Extention)
        {
            int l_ReadCounter = 0;
            const int MAX_TRIES = 3;
            while ((l_ReadCounter++) < MAX_TRIES)
            {
                using ( MemoryStream l_memReader = IO_Provider.GetStream( i_GameData.managerId, i_Extention ) )
                {
                    if (l_memReader == null)
                    {
                        // Pushing the counter past MAX_TRIES makes a missing file report failure
                        // without retrying.
                        l_ReadCounter = MAX_TRIES + 1;
                        break;
                    }

                    using ( BinaryReader l_TempReader = new BinaryReader( l_memReader ) )
                    {
                        string l_checksum = string.Empty;
                        string l_ManagerId = string.Empty;
                        string l_md5Checksum = string.Empty;

                        int l_Version = 0;

                        uint l_OffsetInit = 0;
                        DravatroSerializer<uint>.Read(l_TempReader, ref l_OffsetInit);

                        int l_SGVersion = 0;

                        // Files without this marker are of the older layout, which has no
                        // checksum. They are read from byte 0, starting at the manager id, and are
                        // loaded without verification.
                        if (l_OffsetInit == 0xdeadbeef)
                        {
                            DravatroSerializer<string>.Read(l_TempReader, ref l_md5Checksum);

                            // The reader reaches the same position as the writer's l_HeaderOffset,
                            // so both hash the same range.
                            long l_HeaderOffset = l_TempReader.BaseStream.Position;

                            //Create a MD5 hash of memstream to compare checksum
                            string l_md5TargetChecksum = GetMD5HashFromFile(l_memReader.GetBuffer(), l_HeaderOffset, l_memReader.Length - l_HeaderOffset);

                            //Verify if MD5 matches, then all should be fine
                            if (l_md5Checksum != l_md5TargetChecksum)
                            {
                                // A mismatch fetches the file again, up to MAX_TRIES times, before
                                // falling back.
                                continue;
                            }

                            //Read header version.
                            DravatroSerializer<int>.Read(l_TempReader, ref l_Version);

                            //Read out the name of the manager
                            DravatroSerializer<string>.Read(l_TempReader, ref l_ManagerId);

                            //Read file version.
                            DravatroSerializer<int>.Read(l_TempReader, ref l_SGVersion);

                            //Read out the rest of the header
                            DravatroSerializer<string>.Read(l_TempReader, ref l_checksum);

                        }
                        else
                        {
                            l_TempReader.BaseStream.Position = 0;
                            //Probably old methdo of reading, let the package failover to default reading.

                            //Read out the name of the manager
                            DravatroSerializer<string>.Read(l_TempReader, ref l_ManagerId);

                            //Read file version.
                            DravatroSerializer<int>.Read(l_TempReader, ref l_SGVersion);

                            //Read out the rest of the header
                            DravatroSerializer<string>.Read(l_TempReader, ref l_checksum);
                        }

                        // Set before m_Load so the load callback can ask GetCurrentFileVersion
                        // which format it is reading.
                        i_GameData.m_Version = l_SGVersion;
                        i_GameData.m_Load(l_TempReader);

                        // Only a save read from the main file is moved. A load from the backup
                        // leaves it in place.
                        if (i_Extention == m_SaveFileExtension)
                        {
                            //xecute file move to allow save-to-save (backup) recovery.
                            IO_Provider.MoveFile(i_GameData.managerId, i_GameData.managerId);
                        }

                        break;
                    }
                }
            }

            if (l_ReadCounter >= MAX_TRIES)
            {
                return false;
            }

            return true;
        }


        #region Custom error reporting system

        //Handle console response
        private IEnumerator SendRequestData()
        {
            //The stream shall never be null while this function is enabled..
            if ( ms_SaveRequestDataStream != null )
            {
                WWW oRequest = new WWW(ApplicationSettings.GetMainServerURL() + "save.php?binary=" + ms_SaveRequestDataLength, ms_SaveRequestDataStream.ToArray());
                yield return oRequest;
                ms_SaveRequestDataLength = 0;

                ms_SaveRequestDataStream.Close();
                ms_SaveRequestDataStream = null;
            }
        }

        public void SendSaveGameData( int ai_RandomCompare, bool ab_Corrupted = false )
        {
            if ( ai_RandomCompare == 0 )
            {
                return;
            }

            if ( ab_Corrupted == true && ms_CorruptedDataAlreadySent == true )
            {
                return;
            }

            // Uploads are only attempted on a local area network connection, not over a carrier
            // data network.
            if ( Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork )
            {
                return;
            }
            // A non-null stream means an upload is still pending. SendRequestData clears it when
            // the request finishes, so only one runs at a time.
            if ( ms_SaveRequestDataStream != null )
            {
                return;
            }

            if(string.IsNullOrEmpty( ApplicationSettings.GetMainServerURL() ) == true)
            {
                return;
            }

            // Integer Random.Range returns 0 to 99. With ai_RandomCompare = 10, the values 0 to 10
            // pass, about 11 uploads in 100 calls.
            int l_Rand = Random.Range(0, 100);
            if (l_Rand > ai_RandomCompare)
            {
                return;
            }

            string l_SaveGamePath = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/";

            if (!Directory.Exists(l_SaveGamePath))
            {
                return;
            }

            string[] l_FileList = Directory.GetFiles(l_SaveGamePath);
            if (l_FileList.Length == 0)
            {
                return;
            }

            ms_SaveRequestDataStream = new System.IO.MemoryStream();

            string l_RequestData = "{\"action\":\"save\",\"data\":{\"id\":\"" + ServerRequestManager.GetSafeDeviceID() + "\",";
            if(ab_Corrupted == true)
            {
                // Set before the upload finishes. Further corrupted reports are then skipped until
                // SaveAllData clears the flag.
                ms_CorruptedDataAlreadySent = true;
                l_RequestData += "\"flag\":1,";
            }
            else
            {
                l_RequestData += "\"flag\":0,";
            }

            if(string.IsNullOrEmpty(ApplicationSettings.GetVersion()) == true)
            {
                l_RequestData += "\"version\":\"0.1\",";
            }
            else
            {
                l_RequestData += "\"version\":\"" + ApplicationSettings.GetVersion() + "\",";
            }

            l_RequestData += "\"objs\":[";
            string l_ListPrefix = string.Empty;
            //Read each file
            foreach (string l_File in l_FileList)
            {
                FileStream l_FileReader = new FileStream(l_File, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                l_RequestData += l_ListPrefix + "{\"name\":\"" + System.IO.Path.GetFileName(l_File) + "\",\"slen\":";
                if ( l_FileReader == null )
                {
                    l_RequestData += "0";
                }
                else
                {
                    l_RequestData += l_FileReader.Length;
                }
                l_RequestData += "}";
                l_ListPrefix = ",";

                byte[] l_TempArray = new byte[l_FileReader.Length];
                int l_StreamLength = (int)l_FileReader.Length;
                l_FileReader.Read(l_TempArray, 0, l_StreamLength);
                l_FileReader.Close();

                ms_SaveRequestDataStream.Write(l_TempArray, 0, l_StreamLength);
            }
            l_RequestData += "]}}";

            // The body is all file bytes back to back, followed by the JSON. The binary parameter
            // is where the JSON starts. With files of 100 and 40 bytes, binary=140 and each slen
            // splits the first 140 bytes in listing order.
            ms_SaveRequestDataLength = ms_SaveRequestDataStream.Length;

            byte[] l_RequestArray = System.Text.Encoding.UTF8.GetBytes(l_RequestData);
            ms_SaveRequestDataStream.Write(l_RequestArray, 0, l_RequestArray.Length);

            StartCoroutine(SendRequestData());
        }

        #endregion
    }
}
