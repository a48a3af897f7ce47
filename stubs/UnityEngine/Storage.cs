// Stand-in for the Unity engine's PlayerPrefs and Resources. Not Unity's code; only the members
// the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Kept in the file "playerprefs" in Application.persistentDataPath, written on every change:
	/// a line a key, "kind key value" separated by tabs, kind i or s.
	/// </summary>
	public static class PlayerPrefs {
		private static readonly Dictionary<string, KeyValuePair<char, string>> values = new Dictionary<string, KeyValuePair<char, string>>();

		private static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "playerprefs"); }
		}

		internal static void Load() {
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				string[] parts = line.Split('\t');
				if (parts.Length == 3) values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
			}
		}

		private static void Write() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, values.Select(v => v.Value.Key + "\t" + Escape(v.Key) + "\t" + Escape(v.Value.Value)));
		}

		private static string Escape(string s) {
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
		}

		private static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					i++;
					sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
				}
				else {
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}

		private static void Set(string key, char kind, string value) {
			values[key] = new KeyValuePair<char, string>(kind, value);
			Write();
		}

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			if (values.Remove(key)) Write();
		}

		public static int GetInt(string key, int defaultValue = 0) {
			return values.TryGetValue(key, out var v) && v.Key == 'i' ? int.Parse(v.Value) : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Set(key, 'i', value.ToString());
		}

		public static string GetString(string key, string defaultValue = "") {
			return values.TryGetValue(key, out var v) && v.Key == 's' ? v.Value : defaultValue;
		}

		public static void SetString(string key, string value) {
			Set(key, 's', value);
		}
	}

	public class TextAsset : Object {
		public byte[] bytes { get; internal set; }
	}

	/// <summary>
	/// A placeholder image: only its name.
	/// </summary>
	public class Sprite : Object {
		public Sprite(string name) {
			this.name = name;
		}
	}

	public static class Resources {
		/// <summary>
		/// Reads Application.dataPath/Resources/path.* : a TextAsset holds the file's bytes, a
		/// Sprite is named after an image file. Null when there is no such file.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) {
			string full = Path.Combine(Application.dataPath, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
			if (file == null) return null;
			if (systemTypeInstance == typeof(TextAsset)) return new TextAsset { name = Path.GetFileName(full), bytes = File.ReadAllBytes(file) };
			if (systemTypeInstance == typeof(Sprite) && Path.GetExtension(file) == ".png") return new Sprite(Path.GetFileName(full));
			return null;
		}
	}
}
