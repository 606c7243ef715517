using System;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

// The host's part: lays out the level, starts the game on the engine stand-in and prints what
// the game reports.
class Program : MessageConsumableIconShow.ISubscriber
{
	public void OnConsumableIconShow(int slot, CountableItemType type)
	{
		Console.WriteLine($"consumable icon {slot}: {type}");
	}

	static void Main(string[] args)
	{
		Console.WriteLine("== start");
		GameMessenger.Get<MessageConsumableIconShow>().Subscribe(new Program());
		var level = Level.Start();
		var protagonist = level.player.Protagonist;
		Console.WriteLine($"protagonist: {protagonist.name}, skin {Env.play.rules.gameState.Inventory.GetEquippedBodySkin()}, voice {Env.voiceover.voiceSet}");
		foreach (var mesh in protagonist.GetComponentsInChildren<SkinnedMeshRenderer>(true))
			Console.WriteLine($"  mesh {mesh.name}: bones {string.Join(", ", mesh.bones.Select(b => b.name))} under {mesh.transform.parent.name}, materials {string.Join(", ", mesh.sharedMaterials.Select(m => m.name))}");
	}
}
