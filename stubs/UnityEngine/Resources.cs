// Stand-in for the Unity engine's Resources and LayerMask. Assets are files under Resources/ beside
// the program: prefabs are text (see Prefab), TextAssets any text, and any other asset a blank
// placeholder file. Layers come from ProjectSettings/Layers.txt.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type)
		{
			var directory = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			var file = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null)
				return null;
			var name = Path.GetFileName(path);
			if (type == typeof(GameObject))
				return new GameObject(name, file);
			if (type == typeof(TextAsset))
				return new TextAsset { name = name, text = File.ReadAllText(file) };
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			var line = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt"))
				.Select(l => l.Split(':')).FirstOrDefault(parts => parts[1].Trim() == layerName);
			return line == null ? -1 : int.Parse(line[0]);
		}
	}
}
