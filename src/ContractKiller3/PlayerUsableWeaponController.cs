/*
 * Drives the player's throwable consumables: sticky grenade, knife and LAW rocket. Start builds
 * the three weapons on a new object and finds the trajectory mount on the spine. Each room change
 * stores the room's units and shows one consumable icon per available type. StartUsing selects and
 * prepares a weapon and shows the trajectory line unless it is a GrenadeWeapon. While a weapon is
 * selected, Update refreshes unit plates; Throw or HideCurrent return to default targeting, which
 * clears the selection, the knife plates and the trajectory.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class PlayerUsableWeaponController : MonoBehaviour, MessagePlayerChangedRoom.ISubscriber
    {
        private const string TRAJECTORY_MOUNT_NAME = "TrajectoryMount";
        private const string TRAJECTORY_PREFAB_NAME = "BallisticTrajectoryOrientedLine";
        /// <summary>
        /// Length of the aim vector sent to the trajectory line, along the camera's forward
        /// direction.
        /// </summary>
        private const float DEFAULT_CONSUMABLE_RANGE = 20f;

        private StickyGrenadeWeapon _sticky;
        private KnifeWeapon _knife;
        private LawRocketWeapon _lawRocket;

        private List<Unit> _units;
        private PlayerUnit _player;
        private ThrowableWeapon _currentThrowableWeapon;
        private BallisticTrajectory _trajectory;
        private Transform _trajectoryMountPointTransform;

        private List<CountableItemType> _availableUsableTypes = new List<CountableItemType>();

        private ThrowableWeaponSounds _throwableSounds;


        /// <summary>
        /// AddComponent runs Awake at once, but Start runs later, so _player is set in time for
        /// InitWeapons and the spine lookup.
        /// </summary>
        public static PlayerUsableWeaponController Create(GameObject holder, PlayerUnit player)
        {
            var behaviour = holder.AddComponent<PlayerUsableWeaponController>();
            behaviour._player = player;
            return behaviour;
        }

        private void Awake()
        {
            // Subscribed in Awake, so a room change can arrive before Start; Update does nothing
            // until a room change sets _units.
            SubscribeToEvents();
            _trajectory = BallisticTrajectory.Load(TRAJECTORY_PREFAB_NAME);
            _trajectory.Hide();
        }

        private void Start()
        {
            _throwableSounds = new ThrowableWeaponSounds();
            _throwableSounds.Init();
            InitWeapons(_player);
            _trajectoryMountPointTransform = _player.animationBehaviour.spineTransform.FindChild(TRAJECTORY_MOUNT_NAME);
        }

        private void OnDestroy()
        {
            UnsubscribeFromEvents();
            _trajectoryMountPointTransform = null;
            _trajectory = null;
            if (_throwableSounds != null)
            {
                _throwableSounds.Release();
                _throwableSounds = null;
            }
        }

        public void Update()
        {
            if (_units == null)
                return;

            UpdateUnitPlates();
            UpdateTrajectory();
        }

        public void SwitchToDefaultTargeting()
        {
            _currentThrowableWeapon = null;
            if (_units != null)
            {
                foreach (var unit in _units)
                {
                    // Turns off the knife part of every unit plate in the current room.
                    GameMessenger.Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Knife, false, unit);
                }
            }

            if (_trajectory != null)
            {
                _trajectory.Hide();
            }
        }

        private void InitWeapons(Unit player)
        {
            // All three weapons live as components on one new object and share the throwable
            // sounds created in Start.
            var go = new GameObject("usableWeapons");
            _sticky = go.AddComponent<StickyGrenadeWeapon>();
            _sticky.Init(Env.play.reference.Get<StickyGrenadeWeaponRef>(CountableItem.id(CountableItemType.sticky_grenade)), player, _throwableSounds);
            _knife = go.AddComponent<KnifeWeapon>();
            _knife.Init(Env.play.reference.Get<KnifeWeaponRef>(CountableItem.id(CountableItemType.knife)), player, _throwableSounds);
            _lawRocket = go.AddComponent<LawRocketWeapon>();
            _lawRocket.Init(Env.play.reference.Get<LawRocketWeaponRef>(CountableItem.id(CountableItemType.law_rocket)), player, _throwableSounds);
            HideAllConsumablesIcon();
        }

        private void HideAllConsumablesIcon()
        {
            // Hides icon slots 0 and 1; OnPlayerChangedRoom then fills slots from 0 upward.
            for (int i = 0; i < 2; ++i)
            {
                GameMessenger.Get<MessageConsumableIconHide>().Send(i);
            }
        }

        /// <summary>
        /// Returns null for any other item type, so StartUsing must be given one of these three.
        /// </summary>
        public ThrowableWeapon GetPlayerWeapon(CountableItemType inputType)
        {
            switch (inputType)
            {
                case CountableItemType.sticky_grenade:
                    return _sticky;

                case CountableItemType.law_rocket:
                    return _lawRocket;

                case CountableItemType.knife:
                    return _knife;

                default:
                    return null;
            }
        }

        public ThrowableWeapon GetCurrentWeapon()
        {
            return _currentThrowableWeapon;
        }

        private void UpdateUnitPlates()
        {
            if (_currentThrowableWeapon == null)
                return;

            foreach (var unit in _units)
            {
                // Every unit in the room is checked each frame, and the weapon itself sends the
                // plate update for that unit.
                var canBeAttacked = _currentThrowableWeapon.CanBeAttacked(unit);
                _currentThrowableWeapon.SendMessageUnitPlatePart(canBeAttacked, unit);
            }
        }

        private void UpdateTrajectory()
        {
            if (!_trajectory.IsActive())
                return;

            // The line starts at the spine mount and aims 20 units along the main camera's forward
            // vector.
            _trajectory.UpdateTrajectory(_trajectoryMountPointTransform.position, Camera.main.transform.forward * DEFAULT_CONSUMABLE_RANGE);
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
        }

        public void OnPlayerChangedRoom(Room newRoom)
        {
            SwitchToDefaultTargeting();
            _units = newRoom.UnitController.Units;
            HideAllConsumablesIcon();
            // The list index is the icon slot: a room offering knife then law_rocket shows the
            // knife in slot 0 and the rocket in slot 1.
            _availableUsableTypes = newRoom.GetAvailableConsumables().ToList();
            for (int i = 0; i < _availableUsableTypes.Count; ++i)
            {
                GameMessenger.Get<MessageConsumableIconShow>().Send(i, _availableUsableTypes[i]);
            }
        }

        public void StartUsing(CountableItemType inputType, Action onPrepareComplete)
        {
            // True when no weapon was selected, such as after default targeting; Prepare receives
            // this flag.
            var firstUsing = _currentThrowableWeapon == null;
            _currentThrowableWeapon = GetPlayerWeapon(inputType);
            _currentThrowableWeapon.Prepare(onPrepareComplete, firstUsing);
            if (_currentThrowableWeapon is GrenadeWeapon)
            {
                _trajectory.Hide(); //disable trajectory for grenades
            }
            else
            {
                _trajectory.Show();
            }
        }

        /// <summary>
        /// Valid only while a weapon is selected.
        /// </summary>
        public float GetCurrentWeaponRange()
        {
            return _currentThrowableWeapon.Range;
        }

        /// <summary>
        /// Hide runs before SwitchToDefaultTargeting because that call clears
        /// _currentThrowableWeapon.
        /// </summary>
        public void HideCurrent(Action onComplete)
        {
            _currentThrowableWeapon.Hide(onComplete);
            SwitchToDefaultTargeting();
        }

        public void Throw(Vector3 direction, Unit target, Action onComplete)
        {
            _currentThrowableWeapon.Throw(direction, target, onComplete);
            // The item is consumed through the weapon's Id before the selection is cleared.
            GameplayController.ConsumeItem(_currentThrowableWeapon.Id);
            SwitchToDefaultTargeting();
        }
    }
}
