// Stand-in for the Unity engine's built-in components and assets: Camera, Animator, legacy
// Animation, SkinnedMeshRenderer, AudioSource, Material, AudioClip and TextAsset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int pixelWidth = 1280, pixelHeight = 720;

		public static Camera main => Scene.objects.Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = pixelHeight / 2f / MathF.Tan(fieldOfView * MathF.PI / 360);
			return new Vector3(pixelWidth / 2f + local.x * focal / local.z, pixelHeight / 2f + local.y * focal / local.z, local.z);
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash;
	}

	// The state machine is the host's: SetTransition starts a base layer transition with the given
	// name, or ends it with null, and SetFloat plays a parameter curve.
	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();
		AnimatorTransitionInfo _transition;

		/// <summary>
		/// Uses string.GetHashCode, which differs from Unity's hash and on .NET Core changes
		/// between runs.
		/// </summary>
		public static int StringToHash(string name) => name.GetHashCode();
		public int GetInteger(int id) => (int)GetFloat(id);
		public void SetInteger(int id, int value) => SetFloat(id, value);
		public float GetFloat(int id) => _parameters.TryGetValue(id, out var value) ? value : 0;
		public void SetFloat(int id, float value) => _parameters[id] = value;
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => _transition;
		public void SetTransition(string name) => _transition.userNameHash = name == null ? 0 : StringToHash(name);
	}

	public class Animation : Behaviour
	{
		string _playing;

		/// <summary>
		/// Always returns true and plays nothing, while Unity returns false when the named clip is
		/// missing.
		/// </summary>
		public bool Play(string animation)
		{
			_playing = animation;
			return true;
		}

		public bool IsPlaying(string name) => _playing == name;
	}

	public class SkinnedMeshRenderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
		public Transform[] bones = new Transform[0];
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Material : Object
	{
		readonly HashSet<string> _keywords = new HashSet<string>();
		public void EnableKeyword(string keyword) => _keywords.Add(keyword);
		public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
