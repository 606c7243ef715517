// Stand-in for the Unity engine's Object: names, deferred Destroy and Instantiate of a prefab.
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj)
		{
			if (Alive(obj))
				Scene.destroyQueue.Add(obj);
		}

		/// <summary>
		/// Only GameObjects with an asset path can be copied here, while Unity also clones
		/// components and objects already in the scene.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return Prefab.Instantiate(((GameObject)original).assetPath);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var go = (GameObject)Instantiate(original);
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => Scene.objects.SelectMany(go => go.components).OfType<T>().ToArray();

		public override string ToString() => name;
	}

	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : System.Attribute
	{
		public readonly System.Type type;
		public RequireComponent(System.Type type) { this.type = type; }
	}
}
