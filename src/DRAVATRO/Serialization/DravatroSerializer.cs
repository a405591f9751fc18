using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.Serialization
{
	/// <summary>
	/// Binary save-game values, read back in the order they were written. Supported T: bool,
	/// int, uint, long, float (BinaryWriter's own layout: 1, 4, 4, 8, 4 bytes, little-endian),
	/// string (BinaryWriter's length-prefixed UTF-8; null is written as "") and int[] (an int
	/// count, -1 for null, then the items). Any other T throws NotSupportedException.
	/// </summary>
	public static class DravatroSerializer<T>
	{
		#region Public Methods
		public static void Read(BinaryReader aInput, ref T aValue)
		{
			Type l_Type = typeof(T);
			object l_Value;

			if (l_Type == typeof(bool))
				l_Value = aInput.ReadBoolean();
			else if (l_Type == typeof(int))
				l_Value = aInput.ReadInt32();
			else if (l_Type == typeof(uint))
				l_Value = aInput.ReadUInt32();
			else if (l_Type == typeof(long))
				l_Value = aInput.ReadInt64();
			else if (l_Type == typeof(float))
				l_Value = aInput.ReadSingle();
			else if (l_Type == typeof(string))
				l_Value = aInput.ReadString();
			else if (l_Type == typeof(int[]))
				l_Value = ReadIntArray(aInput);
			else
				throw new NotSupportedException("DravatroSerializer cannot read " + l_Type.FullName);

			aValue = (T)l_Value;
		}

		public static void Write(BinaryWriter aOutput, T aValue)
		{
			Type l_Type = typeof(T);
			object l_Value = aValue;

			if (l_Type == typeof(bool))
				aOutput.Write((bool)l_Value);
			else if (l_Type == typeof(int))
				aOutput.Write((int)l_Value);
			else if (l_Type == typeof(uint))
				aOutput.Write((uint)l_Value);
			else if (l_Type == typeof(long))
				aOutput.Write((long)l_Value);
			else if (l_Type == typeof(float))
				aOutput.Write((float)l_Value);
			else if (l_Type == typeof(string))
				aOutput.Write(l_Value != null ? (string)l_Value : string.Empty);
			else if (l_Type == typeof(int[]))
				WriteIntArray(aOutput, (int[])l_Value);
			else
				throw new NotSupportedException("DravatroSerializer cannot write " + l_Type.FullName);
		}
		#endregion

		#region Private Methods
		private static int[] ReadIntArray(BinaryReader aInput)
		{
			int l_Count = aInput.ReadInt32();
			if (l_Count < 0)
				return null;

			int[] l_Array = new int[l_Count];
			for (int i = 0; i < l_Count; ++i)
				l_Array[i] = aInput.ReadInt32();
			return l_Array;
		}

		private static void WriteIntArray(BinaryWriter aOutput, int[] aArray)
		{
			if (aArray == null)
			{
				aOutput.Write(-1);
				return;
			}

			aOutput.Write(aArray.Length);
			for (int i = 0; i < aArray.Length; ++i)
				aOutput.Write(aArray[i]);
		}
		#endregion
	}

	/// <summary>
	/// A dictionary of plain values: an int count (-1 for null), then each key and value as
	/// DravatroSerializer writes them. Reading replaces the whole dictionary with a new one.
	/// </summary>
	public static class DravatroSerializer<TDict, TKey, TVal> where TDict : IDictionary<TKey, TVal>, new()
	{
		#region Public Methods
		public static void Read(BinaryReader aInput, ref TDict aValue)
		{
			int l_Count = aInput.ReadInt32();
			if (l_Count < 0)
			{
				aValue = default(TDict);
				return;
			}

			TDict l_Dictionary = new TDict();
			for (int i = 0; i < l_Count; ++i)
			{
				TKey l_Key = default(TKey);
				TVal l_Value = default(TVal);
				DravatroSerializer<TKey>.Read(aInput, ref l_Key);
				DravatroSerializer<TVal>.Read(aInput, ref l_Value);
				l_Dictionary[l_Key] = l_Value;
			}
			aValue = l_Dictionary;
		}

		public static void Write(BinaryWriter aOutput, TDict aValue)
		{
			if (aValue == null)
			{
				aOutput.Write(-1);
				return;
			}

			aOutput.Write(aValue.Count);
			foreach (KeyValuePair<TKey, TVal> l_Pair in aValue)
			{
				DravatroSerializer<TKey>.Write(aOutput, l_Pair.Key);
				DravatroSerializer<TVal>.Write(aOutput, l_Pair.Value);
			}
		}
		#endregion
	}
}
