// Stand-in for the Unity engine: Resources, served by host factories, Resources/<path>.xml|.txt files, or a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resource loading from host factories or Resources/ text files, cached per path.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly List<(string prefix, Func<string, Object> factory)> s_Factories = new List<(string, Func<string, Object>)>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (s_Loaded.TryGetValue(path, out Object o) && o != null)
				return o;
			return s_Loaded[path] = Create(path);
		}

		static Object Create(string path)
		{
			foreach (var f in s_Factories)
				if (path.StartsWith(f.prefix, StringComparison.Ordinal))
					return f.factory(path);
			string sBase = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in new[] { ".xml", ".txt" })
				if (File.Exists(sBase + ext))
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(sBase + ext));
			// Unity gives null for a missing resource; here it makes a blank, inactive prefab
			// GameObject.
			GameObject go = new GameObject(Path.GetFileName(path));
			go.m_bActive = false;
			go.m_bPrefab = go.m_bPersistent = true;
			return go;
		}

		// Every object, inactive ones and prefabs included; the array has the requested element type.
		public static Object[] FindObjectsOfTypeAll(Type type) { return PlayerLoop.FindAll(type, true); }

		internal static void Reset() { s_Loaded.Clear(); }
	}
}
