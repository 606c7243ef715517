// Stand-in for the Unity engine's Transform: hierarchy with local and world position and rotation.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		readonly List<Transform> _children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent
		{
			get => _parent;
			set
			{
				var worldPosition = position;
				var worldRotation = rotation;
				_parent?._children.Remove(this);
				_parent = value;
				_parent?._children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		/// <summary>
		/// Scale is not modelled, so world positions here ignore the parent scaling that Unity
		/// applies.
		/// </summary>
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public Transform FindChild(string name) => _children.Find(child => child.name == name);
	}
}
