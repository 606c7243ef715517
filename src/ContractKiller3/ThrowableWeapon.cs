/*
 * Throwable weapons get their reference data, owner and sounds in Init, which must come before any
 * member that reads them. Prepare and Hide finish at once and call back synchronously. Throw plays
 * a sound, subtracts the reference damage from the target and then hides, so onComplete runs
 * inside Throw. A sampler of ballistic arcs is kept here too.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public abstract class ThrowableWeapon : MonoBehaviour
	{
		private ThrowableWeaponRef _ref;
		private Unit _player;
		private ThrowableWeaponSounds _sounds;

		public bool IsPrepared { get; private set; }

		public float Range
		{
			get { return _ref.range; }
		}

		public string Id
		{
			get { return _ref.id; }
		}

		public void Init(ThrowableWeaponRef weaponRef, Unit player, ThrowableWeaponSounds sounds)
		{
			_ref = weaponRef;
			_player = player;
			_sounds = sounds;
		}

		public void Prepare(Action onPrepareComplete, bool firstUsing)
		{
			IsPrepared = true;
			LangUtils.InvokeEvent(onPrepareComplete);
		}

		public void Hide(Action onComplete)
		{
			IsPrepared = false;
			LangUtils.InvokeEvent(onComplete);
		}

		public void Throw(Vector3 direction, Unit target, Action onComplete)
		{
			_sounds.PlayThrow();
			target.Hit(_ref.damage);
			Hide(onComplete);
		}

		public bool CanBeAttacked(Unit unit)
		{
			return unit.IsAlive && Vector3.Distance(_player.transform.position, unit.transform.position) <= Range;
		}

		public void SendMessageUnitPlatePart(bool visible, Unit unit)
		{
			GameMessenger.Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Knife, visible, unit);
		}
	}

	public class GrenadeWeapon : ThrowableWeapon
	{
	}

	public class StickyGrenadeWeapon : GrenadeWeapon
	{
	}

	public class KnifeWeapon : ThrowableWeapon
	{
	}

	public class LawRocketWeapon : ThrowableWeapon
	{
	}

	public class ThrowableWeaponSounds
	{
		private SoundManager.ISoundEffectInstance _throw;

		public void Init()
		{
			// Init must run before PlayThrow or Release, because both use the instance it creates.
			_throw = SoundManager.SoundManager.Instance.GetEffectInstance(PlayerRef.GetString(Env.play.reference, "throw"));
		}

		public void PlayThrow()
		{
			// Stopping first makes a quick second throw restart the sound from its beginning.
			_throw.Stop();
			_throw.Play();
		}

		public void Release()
		{
			_throw.Dispose();
		}
	}

	public static class UnitPlate
	{
		public enum PlateType
		{
			Knife
		}
	}

	public class BallisticTrajectory : MonoBehaviour
	{
		private const float GRAVITY = 9.81f;

		public int pointsCount = 10;
		public float timeStep = 0.1f;
		public Vector3[] points { get; private set; }

		public static BallisticTrajectory Load(string name)
		{
			return Utils.LoadAndInstantiate("Effects/" + name).GetComponent<BallisticTrajectory>();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		public void UpdateTrajectory(Vector3 start, Vector3 velocity)
		{
			points = new Vector3[pointsCount];
			for (int i = 0; i < pointsCount; ++i)
			{
				float t = i * timeStep;
				// Gives the position at time t under constant gravity: start + v·t − g·t²/2
				// upward. With the defaults, point 9 is at t = 0.9 and lies 9.81·0.81/2 ≈ 3.97
				// below the straight line.
				points[i] = start + velocity * t + new Vector3(0, -GRAVITY * t * t / 2, 0);
			}
		}
	}
}
