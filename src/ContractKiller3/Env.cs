/*
 * Holds the game's shared services in static fields. Setup must run before any of them is read; it
 * creates the callback pump, which also serves as the coroutine starter.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public static class Env
	{
		public static CallbackPump callbackPump;
		public static MonoBehaviour coroutineStarter;
		public static Crittercism crittercism;
		public static Play play;
		public static Voiceover voiceover;

		public static void Setup()
		{
			callbackPump = new GameObject("Env").AddComponent<CallbackPump>();
			coroutineStarter = callbackPump;
			crittercism = new Crittercism();
			play = Play.Load("data");
			voiceover = new Voiceover();
		}
	}

	public class CallbackPump : MonoBehaviour
	{
		private readonly ConcurrentQueue<Action> _callbacks = new ConcurrentQueue<Action>();

		public void CallOnMainThread(Action callback)
		{
			_callbacks.Enqueue(callback);
		}

		private void Update()
		{
			Action callback;
			// Callbacks may be queued from any thread and all run here on the main thread. The
			// loop drains until the queue is empty, so callbacks queued while draining also run
			// this frame.
			while (_callbacks.TryDequeue(out callback))
				callback();
		}
	}

	public class Voiceover
	{
		public string voiceSet { get; private set; }

		public void InitForSkin(PlayerBodySkinRef skin)
		{
			voiceSet = skin.voiceover;
		}
	}
}
