/*
 * Instantiates a Resources prefab under a parent, with zeroed local position and rotation and the
 * parent's layer, so the camera that draws the parent also draws it.
 */
using UnityEngine;

namespace Zenmetor.AttachMVC
{
	public static class UIElement
	{
		public static T CreateNGUI<T>(string prefab, Transform parent) where T : Component
		{
			var go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab));
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.layer = parent.gameObject.layer;
			return go.GetComponent<T>();
		}
	}
}
