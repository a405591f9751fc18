/*
 * Bundles a manager id with its load, save and reset callbacks and a version number, so save code
 * can have each registered manager read, write or clear its own binary data.
 */
using UnityEngine;

using System.IO;

namespace DRAVATRO.SaveGame
{
    public class RegisteredGameData
    {
        public string managerId;

        public Load m_Load;
        public Save m_Save;
        public Reset m_Reset;

        public int m_Version;

        public RegisteredGameData(string i_id, Load i_load, Save i_save, Reset i_reset)
        {
            managerId = i_id;
            m_Load = i_load;
            m_Save = i_save;
            m_Reset = i_reset;
        }



        public delegate void Load(System.IO.BinaryReader i_Reader);
        public delegate void Save(System.IO.BinaryWriter i_Writer);
        public delegate void Reset();
    }
}
