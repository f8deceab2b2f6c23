// Stand-in for Unity's PlayerPrefs: kept in memory for the run; the host reads them all to keep
// them between starts.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { sValues[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return sValues.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void DeleteAll() { sValues.Clear(); }
		public static IEnumerable<KeyValuePair<string, object>> all { get { return sValues; } }
	}
}
