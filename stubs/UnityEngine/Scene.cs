// Stand-in for the Unity engine's player loop. EngineLoop is the host-only part: RunFrame runs one
// frame on the calling thread, which is the main thread, and Clear empties the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal static void Send(Component component, string message)
		{
			var type = component.GetType();
			if (!messages.TryGetValue((type, message), out var method))
			{
				for (var t = type; method == null && t != null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				messages[(type, message)] = method;
			}
			try
			{
				method?.Invoke(component, null);
			}
			catch (TargetInvocationException ex)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				while (go.transform.childCount > 0)
					DestroyNow(go.transform.GetChild(0).gameObject);
				foreach (var component in go.components.ToArray())
					DestroyNow(component);
				go.transform.parent = null;
				objects.Remove(go);
			}
			else if (obj is Component component)
			{
				if (component is MonoBehaviour behaviour && Runs(behaviour))
					Send(component, "OnDisable");
				Send(component, "OnDestroy");
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		internal static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.smoothDeltaTime = Time.smoothDeltaTime == 0 ? deltaTime : Mathf.Lerp(Time.smoothDeltaTime, deltaTime, 0.2f);
			var behaviours = objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
			foreach (var behaviour in behaviours.Where(b => !b.started && Runs(b)))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			foreach (var behaviour in behaviours.Where(b => b.started && Runs(b)))
				Send(behaviour, "Update");
			// A coroutine whose behaviour is merely disabled is dropped here, while Unity keeps
			// running it until the GameObject is deactivated or destroyed.
			foreach (var coroutine in coroutines.ToArray())
				if (!Runs(coroutine.owner) || !coroutine.routine.MoveNext())
					coroutines.Remove(coroutine);
			foreach (var behaviour in behaviours.Where(b => b.started && Runs(b)))
				Send(behaviour, "LateUpdate");
			while (destroyQueue.Count > 0)
			{
				var obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}
	}

	public static class EngineLoop
	{
		public static void RunFrame(float deltaTime = 1f / 30f) => Scene.RunFrame(deltaTime);

		public static void RunFrames(int count, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < count; ++i)
				Scene.RunFrame(deltaTime);
		}

		public static void Clear()
		{
			foreach (var go in Scene.objects.Where(go => go.transform.parent == null).ToArray())
				Scene.DestroyNow(go);
			Scene.coroutines.Clear();
			Scene.destroyQueue.Clear();
			Time.deltaTime = Time.smoothDeltaTime = 0;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
	}
}
