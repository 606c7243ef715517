/*
 * Defines the graph of places where the player can stand, each with a blocked flag and one-way
 * links, plus a marker that floats above a node and shows one child per cover state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerNode : MonoBehaviour
	{
		public class Link
		{
			public PlayerNode LinkedNode;
		}

		public int Frontline;
		public bool blocked;
		public List<Link> Links = new List<Link>();
	}

	public class PlayerNodeMark : MonoBehaviour
	{
		public enum CoverState
		{
			Danger,
			Safe,
			Blocked
		}

		public float height = 2f;
		public CoverState State { get; private set; }
		public PlayerNode Node { get; private set; }

		public void Setup(PlayerNode node)
		{
			Node = node;
			transform.position = node.transform.position + Vector3.up * height;
			Show();
		}

		public void SetState(CoverState state)
		{
			State = state;
			// Each state needs a direct child named like its enum value, and only the child for
			// the given state stays active. A missing child leaves FindChild null, so the access
			// throws.
			foreach (CoverState each in Enum.GetValues(typeof(CoverState)))
				transform.FindChild(each.ToString()).gameObject.SetActive(each == state);
		}

		public void Clear()
		{
			Node = null;
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
