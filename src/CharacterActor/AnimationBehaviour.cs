/*
 * Watches the Animator on the same object each frame and turns changes in its state into
 * callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	public class AnimationBehaviour : MonoBehaviour
	{
		private static readonly int ACTION_PARAM_ID = Animator.StringToHash("action");

		public Transform spineTransform;
		public Transform rightHandTransform;

		public event Action<int> baseLayerTransitionTagEventStart;
		public event Action<int> baseLayerTransitionTagEventEnd;

		private readonly Dictionary<int, Action> _parameterWatches = new Dictionary<int, Action>();
		private int _transitionTag;

		private Animator animator
		{
			get { return GetComponent<Animator>(); }
		}

		public int BaseLayerAction
		{
			get { return animator.GetInteger(ACTION_PARAM_ID); }
			set { animator.SetInteger(ACTION_PARAM_ID, value); }
		}

		public void AddParameterWatch(int parameterId, Action onRaised)
		{
			_parameterWatches[parameterId] = onRaised;
		}

		public void StopParameterWatch(int parameterId)
		{
			_parameterWatches.Remove(parameterId);
		}

		private void Update()
		{
			// A zero hash means no transition. On any change the old tag's end is reported before
			// the new tag's start, so moving straight from one tag to another raises both events.
			var tag = animator.GetAnimatorTransitionInfo(0).userNameHash;
			if (tag != _transitionTag)
			{
				var previous = _transitionTag;
				_transitionTag = tag;
				if (previous != 0 && baseLayerTransitionTagEventEnd != null)
					baseLayerTransitionTagEventEnd(previous);
				if (tag != 0 && baseLayerTransitionTagEventStart != null)
					baseLayerTransitionTagEventStart(tag);
			}
			// Watches are one-shot. Once a watch's float goes above zero, the watch is dropped
			// before its callback runs, so the callback may add it again; iterating a copy allows
			// that.
			foreach (var watch in new List<KeyValuePair<int, Action>>(_parameterWatches))
			{
				if (animator.GetFloat(watch.Key) > 0)
				{
					_parameterWatches.Remove(watch.Key);
					watch.Value();
				}
			}
		}
	}
}
