/*
 * Equipment for one character: a map from each CostumeType value, stored as an int, to the name of
 * the costume in that slot. An empty string means the slot is empty. It serializes as that single
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using DRAVATRO.Serialization;

namespace CostumeSystem
{
    public class CostumeInfo : IDravatroSerializable
    {
        public Dictionary<int, string> m_Costumes = new Dictionary<int, string>();

        /// <summary>
        /// Seeds one empty slot for each CostumeType name, so a new character starts with every
        /// slot present and empty.
        /// </summary>
        public CostumeInfo()
        {
            string[] costumes = Enum.GetNames(typeof(CostumeType));

            for (int i = 0; i < costumes.Length; ++i)
            {
                CostumeType type = (CostumeType)Enum.Parse(typeof(CostumeType), costumes[i]);
                m_Costumes.Add((int)type, string.Empty);
            }
        }

        /// <summary>
        /// Adds an empty slot for each CostumeType value missing from the map and keeps existing
        /// entries. This way a map read from a save that lacks some values still has every key that
        /// CostumeManager indexes.
        /// </summary>
        public void UpdateCostumeInfo()
        {
            string[] values = Enum.GetNames(typeof(CostumeType));

            for (int i = 0; i < values.Length; ++i)
            {
                CostumeType type = (CostumeType)Enum.Parse(typeof(CostumeType), values[i]);

                if (!m_Costumes.ContainsKey((int)type))
                {
                    m_Costumes.Add((int)type, string.Empty);
                }
            }
        }

        /// <summary>
        /// Fills m_Costumes in place and returns this instance. The data must have the same layout
        /// that WriteBinary writes.
        /// </summary>
        public IDravatroSerializable ReadBinary(BinaryReader aInput)
        {
            DravatroSerializer<Dictionary<int, string>, int, string>.Read(aInput, ref m_Costumes);

            return this;
        }

        public void WriteBinary(BinaryWriter aOutput)
        {
            DravatroSerializer<Dictionary<int, string>, int, string>.Write(aOutput, m_Costumes);
        }
    }
}
