/*
 * Two interchangeable first-person hand views. Each loads its hands prefab in Init, keeps the
 * hands on the main camera's position and rotation in Update, destroys them in Cleanup and plays
 * shot clips by their ShotAnimationType name. Init must come first, since Hands is null until
 * then.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public enum ShotAnimationType
	{
		Shot,
		ShotAndBolt,
		ShotAndReload
	}

	public interface IFirstPersonBehaviour
	{
		void Init();
		void Update();
		void Cleanup();
		void PlayShootAnim(ShotAnimationType type);
	}

	public interface IFirstPersonWeaponAttached
	{
		Transform WeaponAttachment { get; }
	}

	public class FirstPersonBehaviour : IFirstPersonBehaviour, IFirstPersonWeaponAttached
	{
		private const string HANDS_PREFAB_PATH = "Units/Prefabs/PlayerHands";

		public PlayerHands Hands { get; private set; }

		public Transform WeaponAttachment
		{
			get { return Hands.WeaponMountTransform; }
		}

		public void Init()
		{
			Hands = Utils.LoadAndInstantiate(HANDS_PREFAB_PATH).GetComponent<PlayerHands>();
		}

		public void Update()
		{
			FollowMainCamera(Hands.transform);
		}

		public void Cleanup()
		{
			Object.Destroy(Hands.gameObject);
		}

		public void PlayShootAnim(ShotAnimationType type)
		{
			// The clip is looked up by enum name, so the hands prefab needs clips named Shot,
			// ShotAndBolt and ShotAndReload.
			Hands.Animation.Play(type.ToString());
		}

		internal static void FollowMainCamera(Transform hands)
		{
			var camera = Camera.main;
			// Without a camera tagged MainCamera, the hands stay where they are.
			if (camera != null)
			{
				hands.position = camera.transform.position;
				hands.rotation = camera.transform.rotation;
			}
		}
	}

	public class HandsWithWeaponBehaviour : IFirstPersonBehaviour
	{
		private const string HANDS_PREFAB_PATH = "Units/Prefabs/PlayerHandsWithWeapon";

		public PlayerHandsWithWeapon Hands { get; private set; }

		public void Init()
		{
			Hands = Utils.LoadAndInstantiate(HANDS_PREFAB_PATH).GetComponent<PlayerHandsWithWeapon>();
		}

		public void Update()
		{
			FirstPersonBehaviour.FollowMainCamera(Hands.transform);
		}

		public void Cleanup()
		{
			Object.Destroy(Hands.gameObject);
		}

		public void PlayShootAnim(ShotAnimationType type)
		{
			Hands.HandsSkeletonRoot.gameObject.animation.Play(type.ToString());
		}
	}

	public static class PrototypeGame
	{
		public static class Mission
		{
			/// <summary>
			/// A static flag shared by all code, starting false.
			/// </summary>
			public static bool IsSyncPVP;
		}
	}
}
