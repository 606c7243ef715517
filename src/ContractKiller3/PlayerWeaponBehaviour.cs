/*
 * Player weapon behaviour that runs weapon switches differently in third and first person. In
 * third person the weapon setter requests the change action on the animator base layer and watches
 * a parameter. When the watch fires, ChangeWeapon swaps the weapon, raises the change-moment event
 * and broadcasts the switch message, and the tag handlers raise weaponChangedEvent when the switch
 * state is left. In first person a received switch message hides the old weapon and raises the
 * moment event, and FinishAppearingWeaponAnimation raises weaponChangedEvent.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerWeaponBehaviour : CharacterWeaponBehaviour,
		MessagePlayerWeaponSwitchMomentOccured.ISubscriber
	{
		public enum WeaponViewState
		{
			FirstPerson,
			ThirdPerson
		}

		private const int CHANGE_WEAPON_ACTION_ID = 2;
		private static int CHANGE_WEAPON_START_TAG_ID = Animator.StringToHash("change_weapon_start");
		private static int CHANGE_WEAPON_PARAM_ID = Animator.StringToHash("weaponChanged");

		public IFirstPersonBehaviour firstPersonBehaviour { get; private set; }
		public WeaponViewState ViewState { get; private set; }

		private AnimationBehaviour _animationBehaviour;
		private IWeapon _oldWeapon;
		private bool _startSwitching;
		private bool _waitFirstPersonEndSwitching;

		private System.Action<IWeapon, IWeapon> _weaponChanged;
		public override event System.Action<IWeapon, IWeapon> weaponChangedEvent
		{
			add
			{
				_weaponChanged += value;
			}
			remove
			{
				_weaponChanged -= value;
			}
		}

		private System.Action<IWeapon, IWeapon> _weaponChangeMoment;
		public event System.Action<IWeapon, IWeapon> weaponChangeMomentEvent
		{
			add
			{
				_weaponChangeMoment += value;
			}
			remove
			{
				_weaponChangeMoment -= value;
			}
		}

		public override void Cleanup()
		{
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Unsubscribe(this);
			firstPersonBehaviour.Cleanup();
			base.Cleanup();
		}

		/// <summary>
		/// Guarded by isInitialized, so a repeated Init does nothing. Sync PvP missions use
		/// HandsWithWeaponBehaviour for the first-person view; other missions use
		/// FirstPersonBehaviour.
		/// </summary>
		public override void Init(Zenmetor.Actor.Actor actor)
		{
			if (!isInitialized)
			{
				ViewState = WeaponViewState.ThirdPerson;
				base.Init(actor);
				var animationBehaviour = ((ICharacterAnimation)actor).animationBehaviour;

				_rightHandMount = Utils.FindChildTransform(animationBehaviour.rightHandTransform, "weaponHandPos");

				if (PrototypeGame.Mission.IsSyncPVP)
				{
					firstPersonBehaviour = new HandsWithWeaponBehaviour();
				}
				else
				{
					firstPersonBehaviour = new FirstPersonBehaviour();
				}
				firstPersonBehaviour.Init();
				_animationBehaviour = ((ICharacterAnimation)actor).animationBehaviour;
				GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Subscribe(this);
				AddToUpdateQue();
			}
		}

		/// <summary>
		/// In sync PvP, an ammo weapon plays shot-and-reload when its ammo reads 0 and
		/// shot-and-bolt otherwise. Elsewhere, only the first-person view plays a plain shot.
		/// </summary>
		public void OnShotOccured()
		{
			if (PrototypeGame.Mission.IsSyncPVP)
			{
				var ammoWeapon = weapon as AmmoWeapon;
				if (ammoWeapon != null)
				{
					if (ammoWeapon.ammo == 0)
					{
						firstPersonBehaviour.PlayShootAnim(ShotAnimationType.ShotAndReload);
					}
					else
					{
						firstPersonBehaviour.PlayShootAnim(ShotAnimationType.ShotAndBolt);
					}
				}
			}
			else
			{
				if (ViewState == WeaponViewState.FirstPerson)
				{
					firstPersonBehaviour.PlayShootAnim(ShotAnimationType.Shot);
				}
			}
		}

		public override IWeapon weapon
		{
			set
			{
				// The old weapon's handler is removed before the swap, so only the current weapon
				// drives OnShotOccured. The new value must be a PlayerWeapon, because its Accuracy
				// is broadcast unconditionally below.
				if (weapon != null)
				{
					(weapon as PlayerWeapon).ShotOccured -= OnShotOccured;
				}

				// Kept for the change events and for hiding the old weapon in first person;
				// FinishAppearingWeaponAnimation clears it.
				_oldWeapon = weapon;

				base.weapon = value;

				if (weapon != null)
				{
					(weapon as PlayerWeapon).ShotOccured += OnShotOccured;
				}

				GameMessenger.Get<MessageAccuracyDataSetChanged>().Send((weapon as PlayerWeapon).Accuracy);

				// Third person starts the animated switch, and both tag handlers attached here
				// detach themselves once the switch state ends. First person only stops the
				// parameter watch.
				if (ViewState == WeaponViewState.ThirdPerson)
				{
					_animationBehaviour.baseLayerTransitionTagEventStart += CheckLayerTransitionTagStart;
					_animationBehaviour.baseLayerTransitionTagEventEnd += CheckLayerTransitionTagEnd;
					_animationBehaviour.BaseLayerAction = CHANGE_WEAPON_ACTION_ID;
					_startSwitching = false;
					_animationBehaviour.AddParameterWatch(CHANGE_WEAPON_PARAM_ID, OnChangeMomentOccured);
				}
				else
				{
					_animationBehaviour.StopParameterWatch(CHANGE_WEAPON_PARAM_ID);
				}
			}
		}

		/// <summary>
		/// Ignored in third person. In first person it moves the old weapon to the Invisible layer,
		/// raises the moment event and arms FinishAppearingWeaponAnimation.
		/// </summary>
		public void OnPlayerWeaponSwitchMomentOccured()
		{
			if (ViewState == WeaponViewState.FirstPerson)
			{
				Utils.SetObjectLayer((_oldWeapon as PlayerWeapon).gameObject, LayerMask.NameToLayer("Invisible"));
				if (_weaponChangeMoment != null)
				{
					_weaponChangeMoment(weapon, _oldWeapon);
				}
				_waitFirstPersonEndSwitching = true;
			}
		}

		public void FinishAppearingWeaponAnimation()
		{
			// Acts once per armed switch: it raises weaponChangedEvent, then disarms and drops the
			// old weapon.
			if (ViewState == WeaponViewState.FirstPerson && _waitFirstPersonEndSwitching)
			{
				if (_weaponChanged != null)
				{
					_weaponChanged(weapon, _oldWeapon);
				}
				_waitFirstPersonEndSwitching = false;
				_oldWeapon = null;
			}
		}

		/// <summary>
		/// Does nothing, and keeps the view state, when there is no weapon.
		/// </summary>
		public void ReattachWeaponToThirdPerson()
		{
			if (weapon != null)
			{
				Utils.PlaceUnder((weapon as PlayerWeapon).gameObject, _rightHandMount);
				Utils.SetObjectLayer((weapon as PlayerWeapon).gameObject, LayerMask.NameToLayer("Ally"));
				ViewState = WeaponViewState.ThirdPerson;
			}
		}

		public void ReattachWeaponToFirstPerson()
		{
			if (firstPersonBehaviour is IFirstPersonWeaponAttached)
			{
				var playerWeapon = weapon as PlayerWeapon;
				Utils.PlaceUnder(playerWeapon.gameObject, (firstPersonBehaviour as IFirstPersonWeaponAttached).WeaponAttachment);
				Utils.SetObjectLayer(playerWeapon.gameObject, LayerMask.NameToLayer("Ally"));
				playerWeapon.Show();
			}

			// Set even when the first-person behaviour has no weapon attachment, in which case the
			// weapon is neither moved nor shown.
			ViewState = WeaponViewState.FirstPerson;
		}

		/// <summary>
		/// After the base swap it raises the moment event and broadcasts the switch message, which
		/// this object itself acts on only in first person.
		/// </summary>
		protected override void ChangeWeapon()
		{
			base.ChangeWeapon();
			if (_weaponChangeMoment != null)
				_weaponChangeMoment(weapon, _oldWeapon);

			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		}

		/// <summary>
		/// Skips the animation: it mounts at once and raises both events back to back.
		/// </summary>
		public void InstantChangeWeapon()
		{
			MountWeaponsAfterChange();
			if (_weaponChangeMoment != null)
				_weaponChangeMoment(weapon, _oldWeapon);
			if (_weaponChanged != null)
				_weaponChanged(weapon, _oldWeapon);
		}

		public void ChangeToConsumable()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(null);
		}

		public void ChangeToWeapon()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(weapon as PlayerWeapon);
		}

		public override void Update()
		{
            base.Update();
            firstPersonBehaviour.Update();
        }


        #region change weapon handling

        /// <summary>
        /// Once the switch state begins, the change action is reset to 0 if it is still requested.
        /// </summary>
        private void CheckLayerTransitionTagStart(int tagID)
		{
			if (tagID == CHANGE_WEAPON_START_TAG_ID)
			{
				_startSwitching = true;
				if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
				{
					_animationBehaviour.BaseLayerAction = 0;
				}
			}
		}

		private void CheckLayerTransitionTagEnd(int tagID)
		{
			// The end of any other tag after the start means the switch state was left. The end
			// handler removes both handlers, and the weapon setter adds them again for the next switch.
			if (tagID != CHANGE_WEAPON_START_TAG_ID)
			{
				if (_startSwitching)
				{
					_startSwitching = false;
					_animationBehaviour.baseLayerTransitionTagEventStart -= CheckLayerTransitionTagStart;
					_animationBehaviour.baseLayerTransitionTagEventEnd -= CheckLayerTransitionTagEnd;
				    if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
				    {
				        _animationBehaviour.BaseLayerAction = 0;
				    }
					if (_weaponChanged != null)
						_weaponChanged(weapon, _oldWeapon);
				}
			}
		}

		private void OnChangeMomentOccured()
		{
			ChangeWeapon();
		}

		/// <summary>
		/// Stops the watch and clears the action request; the tag handlers stay attached until a
		/// switch state ends.
		/// </summary>
		public void AbortWeaponChange()
		{
			_animationBehaviour.StopParameterWatch(CHANGE_WEAPON_PARAM_ID);
			_animationBehaviour.BaseLayerAction = 0;
		}

		#endregion
	}
}
