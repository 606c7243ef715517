/*
 * Each effect request makes a new GameObject whose AudioSource holds the clip at Sounds/ plus the
 * name, wrapped so that Dispose destroys that object.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.SoundManager
{
	public interface ISoundEffectInstance : IDisposable
	{
		void Play();
		void Stop();
	}

	public class SoundManager
	{
		private const string SOUNDS_PATH = "Sounds/";

		public static readonly SoundManager Instance = new SoundManager();

		public ISoundEffectInstance GetEffectInstance(string effectName)
		{
			// Every call creates a separate object, so each instance returned must be disposed.
			var source = new GameObject(effectName).AddComponent<AudioSource>();
			// A missing clip leaves clip null, and no error is raised here.
			source.clip = Resources.Load<AudioClip>(SOUNDS_PATH + effectName);
			return new SoundEffectInstance(source);
		}

		private class SoundEffectInstance : ISoundEffectInstance
		{
			private readonly AudioSource _source;

			public SoundEffectInstance(AudioSource source)
			{
				_source = source;
			}

			public void Play()
			{
				_source.Play();
			}

			public void Stop()
			{
				_source.Stop();
			}

			public void Dispose()
			{
				Object.Destroy(_source.gameObject);
			}
		}
	}
}
