/*
 * Loads the game's data from one JSON text asset. The reference section stays as raw JSON and is
 * deserialized entry by entry on demand, while the game state is deserialized once into plain
 * objects. Fields are included because the model classes use public fields, which System.Text.Json
 * skips by default.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	public class Play
	{
		public Reference reference;
		public Rules rules;

		public static Play Load(string path)
		{
			// GetProperty throws KeyNotFoundException if the reference section or the gameState
			// section is absent.
			var data = JsonDocument.Parse(Resources.Load<TextAsset>(path).text).RootElement;
			return new Play
			{
				reference = new Reference(data.GetProperty("reference")),
				rules = new Rules { gameState = data.GetProperty("gameState").Deserialize<GameState>(Reference.Options) }
			};
		}
	}

	public class Rules
	{
		public GameState gameState;
	}

	public class GameState
	{
		public Inventory Inventory;
	}

	public class Inventory
	{
		public string equippedBodySkin;
		public Dictionary<string, int> items;

		public string GetEquippedBodySkin()
		{
			return equippedBodySkin;
		}

		public void Consume(string id)
		{
			// An id with no entry throws KeyNotFoundException.
			items[id]--;
		}
	}

	public class Reference
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		private readonly JsonElement _entries;

		public Reference(JsonElement entries)
		{
			_entries = entries;
		}

		public T Get<T>(string id)
		{
			// Each call deserializes the entry afresh, so callers get a new object every time. Ref
			// subclasses get the lookup id written in, so the object knows its own id whatever the
			// JSON held.
			var value = _entries.GetProperty(id).Deserialize<T>(Options);
			var reference = value as Ref;
			if (reference != null)
				reference.id = id;
			return value;
		}
	}

	public class Ref
	{
		public string id;
	}

	public static class RefUtils
	{
		public static float GetFloat(Reference reference, string id)
		{
			return reference.Get<float>(id);
		}
	}

	public static class PlayerRef
	{
		public static string GetString(Reference reference, string name)
		{
			return reference.Get<Dictionary<string, string>>("player")[name];
		}
	}

	public class PlayerBodySkinRef : Ref
	{
		public string carcassPrefab;
		public string rendererPrefab;
		public string voiceover;
	}

	public class ThrowableWeaponRef : Ref
	{
		public float range;
		public float damage;
	}

	public class StickyGrenadeWeaponRef : ThrowableWeaponRef
	{
	}

	public class KnifeWeaponRef : ThrowableWeaponRef
	{
	}

	public class LawRocketWeaponRef : ThrowableWeaponRef
	{
	}

	public class TrapRef : Ref
	{
	}

	public enum CountableItemType
	{
		sticky_grenade,
		knife,
		law_rocket
	}

	public static class CountableItem
	{
		public static string id(CountableItemType type)
		{
			// The enum name is the inventory key, so law_rocket maps to the items entry
			// law_rocket.
			return type.ToString();
		}
	}

	public class ClanMemberState
	{
		public enum Rank
		{
			Member,
			Officer,
			ClanLeader
		}
	}
}
