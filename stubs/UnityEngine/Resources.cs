// Stand-in for Unity's Resources and TextAsset: Resources/path.json or .txt is a TextAsset,
// Resources/path.prefab.json is a prefab description (see Serialization).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		static Resources()
		{
			Engine.sOnReset += () => sLoaded.Clear();
		}

		/// <summary>The folder that holds the game's Resources, copied beside the program by the build.</summary>
		public static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			Object obj;
			if (sLoaded.TryGetValue(path, out obj)) return obj;
			string basePath = Path.Combine(root, path);
			if (File.Exists(basePath + ".prefab.json"))
			{
				obj = Serialization.LoadPrefab(path, File.ReadAllText(basePath + ".prefab.json"));
			}
			else
			{
				foreach (string ext in new string[] { ".json", ".txt", ".bytes" })
				{
					if (!File.Exists(basePath + ext)) continue;
					obj = new TextAsset(File.ReadAllText(basePath + ext));
					obj.name = Path.GetFileName(path);
					break;
				}
			}
			if (obj != null) sLoaded[path] = obj;
			return obj;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public class TextAsset : Object
	{
		readonly string mText;

		public TextAsset() : this(string.Empty) { }

		internal TextAsset(string text) { mText = text; }

		public string text { get { return mText; } }

		public override string ToString() { return mText; }
	}
}
