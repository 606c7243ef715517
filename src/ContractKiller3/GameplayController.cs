/*
 * Awake sets up Env on first use, then creates the player and the two player systems that need it.
 * PlayerController is static, so the newest controller's player replaces any earlier one.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayController : MonoBehaviour
	{
		public static PlayerController PlayerController { get; private set; }

		public static void ConsumeItem(string id)
		{
			Env.play.rules.gameState.Inventory.Consume(id);
		}

		private void Awake()
		{
			if (Env.callbackPump == null)
			{
				Env.Setup();
			}
			PlayerController = new PlayerController(PlayerLoader.LoadPlayer());
			PlayerNodeMarks.Create(gameObject);
			PlayerUsableWeaponController.Create(gameObject, PlayerController.Protagonist);
		}
	}
}
