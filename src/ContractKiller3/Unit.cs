/*
 * Units hold health and a frontline index. The player unit builds its weapon behaviour in Awake,
 * cleans it up in OnDestroy and tracks its current room.
 */
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class Unit : Zenmetor.Actor.Actor, ICharacterAnimation
	{
		public float health = 100;
		public int frontline;

		public AnimationBehaviour animationBehaviour
		{
			get { return GetComponent<AnimationBehaviour>(); }
		}

		public bool IsAlive
		{
			get { return health > 0; }
		}

		public void Hit(float damage)
		{
			// Health is not clamped: damage can push it below zero, and negative damage raises it.
			health -= damage;
		}
	}

	public class PlayerUnit : Unit
	{
		public readonly RoomBehaviour roomBehaviour = new RoomBehaviour();
		public PlayerWeaponBehaviour weaponBehaviour { get; private set; }

		private void Awake()
		{
			weaponBehaviour = new PlayerWeaponBehaviour();
			weaponBehaviour.Init(this);
		}

		private void OnDestroy()
		{
			weaponBehaviour.Cleanup();
		}
	}

	public class RoomBehaviour
	{
		private Room _currentRoom;

		public Room CurrentRoom
		{
			get { return _currentRoom; }
			set
			{
				// Every assignment broadcasts, even when the room is unchanged or null.
				_currentRoom = value;
				GameMessenger.Get<MessagePlayerChangedRoom>().Send(value);
			}
		}
	}
}
