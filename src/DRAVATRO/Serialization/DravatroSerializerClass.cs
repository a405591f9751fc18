using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.Serialization
{
	/// <summary>
	/// One IDravatroSerializable object: its own WriteBinary data, nothing around it. Reading
	/// makes a new T and keeps what its ReadBinary hands back (itself or another T). A null
	/// object is written as a new T's data, so the layout stays the same.
	/// </summary>
	public static class DravatroSerializerClass<T> where T : IDravatroSerializable, new()
	{
		#region Public Methods
		public static void Read(BinaryReader aInput, out T aValue)
		{
			T l_Value = new T();
			IDravatroSerializable l_Read = l_Value.ReadBinary(aInput);
			aValue = l_Read is T ? (T)l_Read : l_Value;
		}

		public static void Write(BinaryWriter aOutput, T aValue)
		{
			T l_Value = aValue != null ? aValue : new T();
			l_Value.WriteBinary(aOutput);
		}
		#endregion
	}

	/// <summary>
	/// A list of IDravatroSerializable objects: an int count (-1 for null), then each item as
	/// DravatroSerializerClass&lt;TItem&gt; writes it. Reading makes a new list.
	/// </summary>
	public static class DravatroSerializerClass<TList, TItem> where TList : IList<TItem>, new() where TItem : IDravatroSerializable, new()
	{
		#region Public Methods
		public static void Read(BinaryReader aInput, out TList aValue)
		{
			int l_Count = aInput.ReadInt32();
			if (l_Count < 0)
			{
				aValue = default(TList);
				return;
			}

			aValue = new TList();
			for (int i = 0; i < l_Count; ++i)
			{
				TItem l_Item;
				DravatroSerializerClass<TItem>.Read(aInput, out l_Item);
				aValue.Add(l_Item);
			}
		}

		public static void Write(BinaryWriter aOutput, TList aValue)
		{
			if (aValue == null)
			{
				aOutput.Write(-1);
				return;
			}

			aOutput.Write(aValue.Count);
			for (int i = 0; i < aValue.Count; ++i)
			{
				DravatroSerializerClass<TItem>.Write(aOutput, aValue[i]);
			}
		}
		#endregion
	}

	/// <summary>
	/// A dictionary of IDravatroSerializable values: an int count (-1 for null), then each key
	/// (as DravatroSerializer&lt;TKey&gt;) and value (as DravatroSerializerClass&lt;TVal&gt;). Reading
	/// makes a new dictionary.
	/// </summary>
	public static class DravatroSerializerClass<TDict, TKey, TVal> where TDict : IDictionary<TKey, TVal>, new() where TVal : IDravatroSerializable, new()
	{
		#region Public Methods
		public static void Read(BinaryReader aInput, out TDict aValue)
		{
			int l_Count = aInput.ReadInt32();
			if (l_Count < 0)
			{
				aValue = default(TDict);
				return;
			}

			aValue = new TDict();
			for (int i = 0; i < l_Count; ++i)
			{
				TKey l_Key = default(TKey);
				TVal l_Value;
				DravatroSerializer<TKey>.Read(aInput, ref l_Key);
				DravatroSerializerClass<TVal>.Read(aInput, out l_Value);
				aValue[l_Key] = l_Value;
			}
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
				DravatroSerializerClass<TVal>.Write(aOutput, l_Pair.Value);
			}
		}
		#endregion
	}
}
