/*
 * Runs its registered callbacks once per frame from Update. It iterates a copy, so callbacks may
 * add or remove entries, and those changes take effect on the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	public class Actor : MonoBehaviour
	{
		private readonly List<Action> _updateQueue = new List<Action>();

		public void AddToUpdateQueue(Action update)
		{
			_updateQueue.Add(update);
		}

		public void RemoveFromUpdateQueue(Action update)
		{
			_updateQueue.Remove(update);
		}

		private void Update()
		{
			foreach (var update in _updateQueue.ToArray())
				update();
		}
	}
}
