/*
 * UI helpers: elements that destroy their object on Remove, NGUI elements that route OnDisable to
 * an overridable hook, a follower that pins a UI object to a world target's screen point, and a
 * reflective call broadcast to components.
 */
using System.Reflection;
using UnityEngine;

namespace Zenmetor.UINavigation
{
	public class UIElement : MonoBehaviour
	{
		public virtual void Remove()
		{
			Destroy(gameObject);
		}
	}

	public class NGUIElement : UIElement
	{
		private void OnDisable()
		{
			OnDeactivate();
		}

		protected virtual void OnDeactivate()
		{
		}
	}

	public class FollowTransform : MonoBehaviour
	{
		public Transform target;
		public Camera targetCamera;

		private void LateUpdate()
		{
			if (target == null || targetCamera == null)
				return;
			var screenPoint = targetCamera.WorldToScreenPoint(target.position);
			// Shifts bottom-left screen pixels to screen-centred coordinates. For example, (640,
			// 360) on a 1280×720 camera gives (0, 0).
			transform.localPosition = new Vector3(screenPoint.x - targetCamera.pixelWidth / 2f, screenPoint.y - targetCamera.pixelHeight / 2f, 0);
		}

		public void Reset()
		{
			target = null;
			targetCamera = null;
		}
	}

	public static class UIUtil
	{
		public static void ExecuteAll<T>(GameObject root, string methodName, object parameter) where T : Component
		{
			foreach (var component in root.GetComponentsInChildren<T>(true))
			{
				var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				method.Invoke(component, parameter == null ? null : new[] { parameter });
			}
		}
	}
}
