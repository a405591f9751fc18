/*
 * Loads a layout description from a JSON file into nested serializable classes: a root JsonData
 * holds Group children, each Group holds Item children, with Size and Offset given in whole
 * numbers.
 */
using System.IO;
using UnityEngine;

public class JsonReader : MonoBehaviour
{
	/// <summary>
	/// Reads the whole file synchronously; JsonUtility fills fields whose names match the JSON
	/// keys.
	/// </summary>
	public static JsonData ConvertToData(string i_FilePath)
	{
		string jsonString = File.ReadAllText(i_FilePath);
		JsonData jsonData = JsonUtility.FromJson<JsonData>(jsonString);

		return jsonData;
	}

	[System.Serializable]
	public class JsonData
	{
		public string type;
		public Option options;
		public Size size;
		public Group[] children;

		/// <summary>
		/// Forwards to each Group, which forwards to each Item; a null children array throws here.
		/// </summary>
		public void DebugLog()
		{
			foreach (var child in children)
			{
				child.DebugLog();
			}
		}
	}

	[System.Serializable]
	public class Option { }

	[System.Serializable]
	public class Size
	{
		public int width;
		public int height;

		/// <summary>
		/// Formats as width : height, for example 640 : 480.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} : {1}", width, height);
		}
	}

	[System.Serializable]
	public class Group
	{
		public string name;
		public string type;
		public Option options;
		public Offset offset;
		public Size size;
		public string relativePath;
		public Item[] children;

		public void DebugLog()
		{
			foreach (var child in children)
			{
				child.DebugLog();
			}
		}
	}

	[System.Serializable]
	public class Offset
	{
		public int left;
		public int top;

		public override string ToString()
		{
			return string.Format("{0} : {1}", left, top);
		}
	}

	[System.Serializable]
	public class Item
	{
		public string name;
		public string type;
		public Option options;
		public Offset offset;
		public Size size;
		public string relativePath;
		public object[] children;

		public void DebugLog()
		{
		}
	}
}
