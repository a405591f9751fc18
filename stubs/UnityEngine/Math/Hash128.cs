// Stand-in for the Unity engine (UnityEngine.Hash128): a 128-bit value kept as 32 hex digits.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        private string m_Hex;

        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? "").Trim().ToLowerInvariant();
            char[] digits = new char[32];
            for (int i = 0; i < 32; i++)
            {
                char c = i < hex.Length ? hex[i] : '0';
                digits[i] = Uri.IsHexDigit(c) ? c : '0';
            }
            Hash128 h;
            h.m_Hex = new string(digits);
            return h;
        }

        public bool isValid { get { return m_Hex != null && m_Hex != new string('0', 32); } }

        public override string ToString() { return m_Hex ?? new string('0', 32); }

        public static bool operator ==(Hash128 a, Hash128 b) { return a.ToString() == b.ToString(); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
        public bool Equals(Hash128 o) { return this == o; }
        public override bool Equals(object other) { return other is Hash128 && Equals((Hash128)other); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }
}
