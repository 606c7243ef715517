/*
 * Scene-graph helpers: cloning a loaded resource, a depth-first child search by name, recursive
 * layer setting, and reparenting with a reset local pose.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public static class Utils
	{
		public static GameObject LoadAndInstantiate(string path)
		{
			return (GameObject)Object.Instantiate(Resources.Load<GameObject>(path));
		}

		public static Transform FindChildTransform(this Transform root, string name)
		{
			for (int i = 0; i < root.childCount; ++i)
			{
				var child = root.GetChild(i);
				// Depth-first: a child's whole subtree is searched before its next sibling, and
				// the root itself is never matched.
				var found = child.name == name ? child : child.FindChildTransform(name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void SetObjectLayer(GameObject go, int layer)
		{
			go.layer = layer;
			for (int i = 0; i < go.transform.childCount; ++i)
				SetObjectLayer(go.transform.GetChild(i).gameObject, layer);
		}

		public static void PlaceUnder(GameObject go, Transform parent)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
	}
}
