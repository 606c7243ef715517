/*
 * Holds a character's current weapon and mounts it in the right hand after a change. Init must
 * supply the Actor before the per-frame update can be queued or removed.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.CharacterActor
{
	public interface ICharacterAnimation
	{
		AnimationBehaviour animationBehaviour { get; }
	}

	public class CharacterWeaponBehaviour
	{
		private IWeapon _weapon;
		private Zenmetor.Actor.Actor _actor;
		protected Transform _rightHandMount;

		public bool isInitialized { get; private set; }

		public virtual event Action<IWeapon, IWeapon> weaponChangedEvent;

		public virtual IWeapon weapon
		{
			get { return _weapon; }
			set { _weapon = value; }
		}

		public virtual void Init(Zenmetor.Actor.Actor actor)
		{
			_actor = actor;
			isInitialized = true;
		}

		protected void AddToUpdateQue()
		{
			_actor.AddToUpdateQueue(Update);
		}

		protected virtual void ChangeWeapon()
		{
			MountWeaponsAfterChange();
		}

		/// <summary>
		/// The weapon is parented to _rightHandMount with zeroed local position and rotation, so it
		/// sits exactly on the mount; with no weapon nothing moves.
		/// </summary>
		protected void MountWeaponsAfterChange()
		{
			if (weapon == null)
				return;
			var weaponTransform = weapon.gameObject.transform;
			weaponTransform.parent = _rightHandMount;
			weaponTransform.localPosition = Vector3.zero;
			weaponTransform.localRotation = Quaternion.identity;
		}

		public virtual void Update()
		{
		}

		public virtual void Cleanup()
		{
			_actor.RemoveFromUpdateQueue(Update);
		}
	}
}
