/*
 * Routes save-game reads, writes, moves and batch-write signals through a static list of providers
 * kept sorted by ascending priority. Constructing any provider subclass adds it to that shared
 * list, so creation is registration, and the shown code has no way to remove one. Reads stop at
 * the first provider that returns a stream or reports empty data, and moves stop at the first
 * success. Writes and the start/end signals go to every provider in list order. DefaultIOProvider
 * stores files under the persistent directory plus the save folder, encrypting on write and
 * decrypting on read through DataTransform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using DRAVATRO;


namespace DRAVATRO.SaveGame
{
    public class IO_Provider
    {
        /// <summary>
        /// Created lazily by the first constructor and ordered lowest m_Priority first; every
        /// static method walks it in that order, so a lower number means it is consulted earlier.
        /// </summary>
        static List<IO_Provider> ms_ProviderList;


        string m_Name;
        int m_Priority;

        /// <summary>
        /// The provider is inserted before the first entry with a strictly higher priority, so
        /// equal priorities keep registration order. Example: from [50, 100], a new 100 finds
        /// nothing above it and is appended, giving [50, 100, 100], while a new 75 is inserted at
        /// index 1, giving [50, 75, 100]. Registration happens here, before the subclass
        /// constructor body runs.
        /// </summary>
        protected IO_Provider(string ao_Name, int ai_Priority)
        {
            if (ms_ProviderList == null)
                ms_ProviderList = new List<IO_Provider>();

            m_Name = ao_Name;
            m_Priority = ai_Priority;

            bool b_FoundHigher = false;
            for (int i_Count = 0; i_Count < ms_ProviderList.Count; ++i_Count)
            {
                if (ms_ProviderList[i_Count].m_Priority > ai_Priority)
                {
                    ms_ProviderList.Insert(i_Count, this);
                    b_FoundHigher = true;
                    break;
                }
            }

            if (!b_FoundHigher)
                ms_ProviderList.Add(this);

            return;
        }

        /// <summary>
        /// A null result means this provider has no data, which lets GetStream try the next
        /// provider.
        /// </summary>
        protected virtual MemoryStream Read(string ao_ID, string ao_Extention)
        {
            return null;
        }

        protected virtual void Write(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {
            return;
        }

        protected virtual void Write_Start()
        {
            return;
        }

        protected virtual void Write_End()
        {
            return;
        }

        /// <summary>
        /// Returning true stops GetStream from consulting later providers even though Read returned
        /// null for this id.
        /// </summary>
        protected virtual bool HasEmptyData(string ao_ID)
        {
            return false;
        }

        /// <summary>
        /// The base returns true, so a provider that does not override Move ends MoveFile with
        /// success without touching any file.
        /// </summary>
        protected virtual bool Move(string i_Source, string i_Destination)
        {
            return true;
        }


        /// <summary>
        /// Returns null when no provider is registered or when the search ends with no stream.
        /// </summary>
        public static MemoryStream GetStream(string ao_ID, string ao_Extention)
        {
            MemoryStream s_Stream = null;

            if (ms_ProviderList != null)
            {
                for (int i_Count = 0; i_Count < ms_ProviderList.Count; ++i_Count)
                {
                    s_Stream = ms_ProviderList[i_Count].Read(ao_ID, ao_Extention);

                    if (s_Stream != null)
                        break;

                    if (ms_ProviderList[i_Count].HasEmptyData(ao_ID))
                        break;
                }
            }

            return s_Stream;            
        }

        /// <summary>
        /// The same stream object is passed to each provider in turn; DefaultIOProvider rewinds it
        /// before encrypting, so its write reads the buffer from the start.
        /// </summary>
        public static void WriteStream(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {
            if (ms_ProviderList != null)
            {
                for (int i_Count = 0; i_Count < ms_ProviderList.Count; ++i_Count)
                    ms_ProviderList[i_Count].Write(ao_ID, ao_Extention, ao_Output);
                
            }
        }

        /// <summary>
        /// Returns true from the first provider whose Move succeeds; b_Return is only returned when
        /// none succeed.
        /// </summary>
        public static bool MoveFile(string i_Source, string i_Destination)
        {
            bool b_Return = false;

            if (ms_ProviderList != null)
            {
                for (int i_Count = 0; i_Count < ms_ProviderList.Count; ++i_Count)
                {
                    if(ms_ProviderList[i_Count].Move(i_Source, i_Destination))
                        return true;
                }

            }

            return b_Return;
        }

        /// <summary>
        /// Passing true calls Write_Start on every provider and false calls Write_End, in list
        /// order.
        /// </summary>
        public static void SignalMassWrite(bool ab_Start)
        {
            if (ms_ProviderList != null)
            {
                for (int i_Count = 0; i_Count < ms_ProviderList.Count; ++i_Count)
                {
                    if (ab_Start)
                        ms_ProviderList[i_Count].Write_Start();
                    else
                        ms_ProviderList[i_Count].Write_End();
                }
            }
            
        }
    }


    /// <summary>
    /// Registers itself with priority 100 when constructed.
    /// </summary>
    public class DefaultIOProvider : IO_Provider
    {
        public DefaultIOProvider()
            :base("default", 100)
        {
        }

        protected override MemoryStream Read(string ao_ID, string ao_Extention)
        {
            Stream s_Input = null;
            // The path is built as persistent directory + save folder + "/" + id + extension, with
            // no separator added between the first two parts.
            string ls_Filename = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + ao_ID + ao_Extention;
            try
            {
                // Any failure to open, such as a missing file, returns null so that GetStream
                // moves on to the next provider.
                s_Input = new FileStream(ls_Filename, FileMode.Open);
            }
            catch
            {
                return null;
            }

            MemoryStream s_Stream = new MemoryStream();
            try
            {
                // The decrypted bytes go into s_Stream, and this method does not reset the
                // stream's position before returning it.
                DataTransform.Decrypt(s_Input, s_Stream);
            }
            catch (Exception)
            {
                // A decryption failure also yields null; the finally block still closes the input
                // file.
                return null;
            }
            finally
            {
                if (s_Input != null)
                    s_Input.Close();
            }

            return s_Stream;
        }

        protected override void Write(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {
            string ls_Filename = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + ao_ID + ao_Extention;

            FileStream s_Output = null;

            try
            {
                // FileMode.Create replaces any existing file with the same name.
                s_Output = new FileStream(ls_Filename, FileMode.Create);
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                // Rewinding makes the whole buffer get encrypted, wherever earlier writes left the
                // caller's stream position.
                ao_Output.Seek(0, SeekOrigin.Begin);
                DataTransform.Encrypt(ao_Output, s_Output);
            }
            catch (Exception)
            {
                // Errors are swallowed, so WriteStream gives the caller no sign of failure; the
                // finally block still closes the output.
                return;
            }
            finally
            {
                s_Output.Close();
            }
        }

        protected override void Write_Start()
        {
            return;
        }

        protected override void Write_End()
        {
            return;
        }

        protected override bool Move(string i_Source, string i_Destination)
        {
            // Move ignores any per-call extension: the source id gets the save extension and the
            // destination id gets the backup extension, so a save file is renamed into a backup.
            string ls_SourceFilename = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + i_Source + Singleton<SaveGameManager>.Instance.m_SaveFileExtension;
            string ls_DestFilename = ApplicationManager.GetApplicationPersistentDirectory() + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + i_Destination + Singleton<SaveGameManager>.Instance.m_BackupFileExtension;

            try
            {
                if(!File.Exists(ls_SourceFilename))
                    return false;

                // File.Move throws if the destination exists, so any old backup is deleted first.
                if(File.Exists(ls_DestFilename))
                    File.Delete(ls_DestFilename);

                File.Move(ls_SourceFilename, ls_DestFilename);

                
            }
            catch (Exception)
            {
                // Any file error is reported as false, which lets MoveFile try the next provider.
                return false;
            }

            return true;
        }


    }
    
}
