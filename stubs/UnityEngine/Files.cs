// Stand-in for Unity's PlayerPrefs (a key=value file in the working folder, read at first use)
// and Resources.Load of text assets (Resources/<path>.txt beside the program).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FILE = "PlayerPrefs.txt";
		private static Dictionary<string, int> _values;

		private static Dictionary<string, int> Values {
			get {
				if (_values == null) {
					_values = new Dictionary<string, int>();
					if (File.Exists(FILE)) {
						foreach (string line in File.ReadAllLines(FILE)) {
							int split = line.LastIndexOf('=');
							_values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
						}
					}
				}
				return _values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values) {
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(FILE, lines);
		}

		public static void DeleteAll()
		{
			Values.Clear();
			File.Delete(FILE);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
			// Any type other than TextAsset gives null in this stub, unlike Unity, which also
			// loads other asset types from Resources.
			if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) {
				return null;
			}
			TextAsset asset = new TextAsset();
			asset.name = path;
			asset.text = File.ReadAllText(file);
			return asset as T;
		}
	}
}
