// Stand-in for the Unity engine's GameObject: components, activity and layer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly string assetPath;
		public Transform transform { get; }
		public int layer { get; set; }
		public string tag { get; set; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Animation animation => GetComponent<Animation>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Scene.objects.Add(this);
		}

		internal GameObject(string name, string assetPath)
		{
			this.name = name;
			this.assetPath = assetPath;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

		internal Component AddComponent(Type type, bool awake)
		{
			foreach (var require in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(require.type) == null)
					AddComponent(require.type, awake);
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (awake)
				Scene.Send(component, "Awake");
			return component;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy)
				return new T[0];
			var found = components.OfType<T>().ToList();
			for (int i = 0; i < transform.childCount; ++i)
				found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>(includeInactive));
			return found.ToArray();
		}

		/// <summary>
		/// Only OnDisable is sent here, to every MonoBehaviour below, even disabled ones. Unity
		/// skips disabled behaviours and also sends OnEnable on activation.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeSelf == value)
				return;
			var disabled = value ? new MonoBehaviour[0] : GetComponentsInChildren<MonoBehaviour>();
			activeSelf = value;
			foreach (var behaviour in disabled)
				Scene.Send(behaviour, "OnDisable");
		}
	}
}
