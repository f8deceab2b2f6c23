// Stand-in for the SmartFoxServer 2X client's data containers (Sfs2X.Entities.Data): SFSObject, a
// table of typed values by key, and SFSArray, a list of SFSObjects. As in the real client, a getter
// for a missing key gives null for a reference type and throws for a number or a bool.
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		string[] GetKeys();
		bool GetBool(string key);
		int GetInt(string key);
		string GetUtfString(string key);
		int[] GetIntArray(string key);
		string[] GetUtfStringArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
		void PutBool(string key, bool val);
		void PutInt(string key, int val);
		void PutUtfString(string key, string val);
		void PutIntArray(string key, int[] val);
		void PutUtfStringArray(string key, string[] val);
		void PutSFSObject(string key, ISFSObject val);
		void PutSFSArray(string key, ISFSArray val);
	}

	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> mData = new Dictionary<string, object>();

		object Get(string key)
		{
			object val;
			mData.TryGetValue(key, out val);
			return val;
		}

		public bool ContainsKey(string key) { return mData.ContainsKey(key); }
		public string[] GetKeys() { return new List<string>(mData.Keys).ToArray(); }
		public bool GetBool(string key) { return (bool)Get(key); }
		public int GetInt(string key) { return (int)Get(key); }
		public string GetUtfString(string key) { return (string)Get(key); }
		public int[] GetIntArray(string key) { return (int[])Get(key); }
		public string[] GetUtfStringArray(string key) { return (string[])Get(key); }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)Get(key); }
		public ISFSArray GetSFSArray(string key) { return (ISFSArray)Get(key); }
		public void PutBool(string key, bool val) { mData[key] = val; }
		public void PutInt(string key, int val) { mData[key] = val; }
		public void PutUtfString(string key, string val) { mData[key] = val; }
		public void PutIntArray(string key, int[] val) { mData[key] = val; }
		public void PutUtfStringArray(string key, string[] val) { mData[key] = val; }
		public void PutSFSObject(string key, ISFSObject val) { mData[key] = val; }
		public void PutSFSArray(string key, ISFSArray val) { mData[key] = val; }
	}

	/// <summary>
	/// This array holds SFSObjects only; the real SFSArray also stores ints, strings, bools and
	/// other types.
	/// </summary>
	public interface ISFSArray
	{
		int Size();
		ISFSObject GetSFSObject(int index);
		void AddSFSObject(ISFSObject val);
	}

	public class SFSArray : ISFSArray
	{
		readonly List<ISFSObject> mItems = new List<ISFSObject>();

		public int Size() { return mItems.Count; }
		public ISFSObject GetSFSObject(int index) { return mItems[index]; }
		public void AddSFSObject(ISFSObject val) { mItems.Add(val); }
	}
}
