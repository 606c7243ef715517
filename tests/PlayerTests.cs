/*
 * Checks the player built by Level.Start. It covers which skin carcass loads and how its materials
 * are shared, and first-person hands that trail the camera through a spring. It also covers marks
 * over linked nodes and when the HUD hides them, and sound sources made from reference names.
 * Marks builds the string the node tests compare, and SceneTest.Dispose resets the static
 * IsSyncPVP flag set here.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Object = UnityEngine.Object;

public class PlayerTests : SceneTest
{
	[Fact]
	public void LoaderUsesTheEquippedSkinAndSetsUpEveryMaterial()
	{
		Env.Setup();
		// The equipped body skin picks the carcass name and the voice set, and no object named
		// HeavyRenderer may be left in the scene.
		Env.play.rules.gameState.Inventory.equippedBodySkin = "skin_heavy";
		var protagonist = Level.Start().player.Protagonist;
		Assert.Equal("HeavyCarcass", protagonist.name);
		Assert.Equal("heavy", Env.voiceover.voiceSet);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "HeavyRenderer");
		EngineLoop.Clear();

		// After Clear the next start gets the AgentBody and AgentMask materials. The light setup
		// and the transparency controller must hold that same list, with both keywords enabled.
		protagonist = Level.Start().player.Protagonist;
		var materials = protagonist.GetComponent<CharacterRealLightSetup>().RealLightsMaterials;
		Assert.Equal(new[] { "AgentBody", "AgentMask" }, materials.Select(m => m.name));
		Assert.Equal(materials, protagonist.GetComponent<TransparencyController>().Materials);
		Assert.All(materials, m => Assert.True(m.IsKeywordEnabled("REAL_LIGHT") && m.IsKeywordEnabled("TRANSPARENCY")));
	}

	[Fact]
	public void HandsTrailTheCameraMountThroughTheSpring()
	{
		var level = Level.Start();
		var hands = ((FirstPersonBehaviour)level.player.Protagonist.weaponBehaviour.firstPersonBehaviour).Hands;
		Assert.Same(hands.transform, hands.CameraMountTransform.parent);
		Assert.Equal("WeaponMount", hands.WeaponMountTransform.name);
		Assert.Same(level.player.Protagonist, hands.GetComponent<CharacterLightDataCollector>().affectedUnit);
		EngineLoop.RunFrames(60);
		var model = hands.HandsGameObject.transform;
		// A quaternion y of plus or minus 1 is a 180 degree turn about the vertical axis; Abs is
		// used because q and -q are the same rotation.
		Assert.Equal(1, Math.Abs(model.rotation.y), 2);

		level.camera.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
		// One frame after the 90 degree camera turn the model has not reached the target; after 60
		// more frames it has.
		EngineLoop.RunFrame();
		var target = Quaternion.LookRotation(-hands.CameraMountTransform.forward);
		Assert.NotEqual(target.y, model.rotation.y, 2);
		EngineLoop.RunFrames(60);
		Assert.Equal(Math.Abs(target.y), Math.Abs(model.rotation.y), 2);

		var before = model.localRotation;
		level.camera.transform.rotation = Quaternion.identity;
		// Five frames at LatencyCoeff 0, then five muted frames at 5, must leave the model's local
		// rotation exactly as it was before the camera reset.
		hands.LatencyCoeff = 0;
		EngineLoop.RunFrames(5);
		hands.LatencyCoeff = 5;
		hands.Mute();
		EngineLoop.RunFrames(5);
		Assert.Equal(before, model.localRotation);
	}

	[Fact]
	public void SyncPvpUsesHandsWithWeapon()
	{
		PrototypeGame.Mission.IsSyncPVP = true;
		var level = Level.Start();
		var hands = ((HandsWithWeaponBehaviour)level.player.Protagonist.weaponBehaviour.firstPersonBehaviour).Hands;
		Assert.Equal("CameraMount", hands.CameraMountTransform.name);
		Assert.Same(level.player.Protagonist, hands.GetComponent<CharacterLightDataCollector>().affectedUnit);
	}

	/// <summary>
	/// Lists active marks that have a node, sorted by node name, as Name State joined by commas; an
	/// empty string means no mark shows.
	/// </summary>
	static string Marks() => string.Join(", ", Object.FindObjectsOfType<PlayerNodeMark>()
		.Where(m => m.Node != null && m.gameObject.activeSelf).OrderBy(m => m.Node.name).Select(m => $"{m.Node.name} {m.State}"));

	[Fact]
	public void NodeMarksShowTheLinkedNodesCover()
	{
		var level = Level.Start();
		Assert.Equal("NodeB Danger, NodeC Safe", Marks());
		level.enemies[1].frontline = 3;
		level.nodes[1].blocked = true;
		EngineLoop.RunFrame();
		Assert.Equal("NodeB Blocked, NodeC Danger", Marks());
		level.enemies[1].health = 0;
		// With that enemy dead and the player on node 2, marks show NodeA and NodeB, and the node
		// 0 mark must sit above y 0.
		level.player.ChangeNode(level.nodes[2]);
		EngineLoop.RunFrame();
		Assert.Equal("NodeA Safe, NodeB Blocked", Marks());
		Assert.True(Object.FindObjectsOfType<PlayerNodeMark>().Single(m => m.Node == level.nodes[0]).transform.position.y > 0);
	}

	[Fact]
	public void NodeMarksHideInZoomOnlyWhenTheReferenceSaysSo()
	{
		var level = Level.Start();
		foreach (var state in new[] { HUDState.Zoomed, HUDState.ZoomedSyncPvP, HUDState.FinalSequence })
		{
			GameMessenger.Get<MessageHUDState>().Send(state);
			Assert.Equal("", Marks());
			// After each hiding state, Normal plus SetMarksVisible(true) must bring back the same
			// two marks.
			GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
			Object.FindObjectsOfType<PlayerNodeMarks>().Single().SetMarksVisible(true);
			Assert.Equal("NodeB Danger, NodeC Safe", Marks());
		}
		Object.FindObjectsOfType<PlayerNodeMarks>().Single().SetMarksVisible(false);
		Assert.Equal("", Marks());
		EngineLoop.Clear();

		Env.Setup();
		// Replace only flips the setting to 0 if the text matches exactly, one space after the
		// colon. With it off, Zoomed keeps the marks but FinalSequence still hides them.
		var data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "data.json")).Replace("\"hide_node_marks_in_zoom\": 1", "\"hide_node_marks_in_zoom\": 0");
		Env.play.reference = new Reference(JsonDocument.Parse(data).RootElement.GetProperty("reference"));
		Level.Start();
		GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
		Assert.Equal("NodeB Danger, NodeC Safe", Marks());
		GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
		Assert.Equal("", Marks());
	}

	static AudioSource[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();

	[Fact]
	public void SoundsComeFromTheReferenceNames()
	{
		var level = Level.Start();
		Assert.Equal("step", Playing().Single().clip.name);
		int before = Object.FindObjectsOfType<AudioSource>().Length;
		var sounds = new PlayerSounds();
		sounds.Init();
		// Init runs twice yet only 9 sources are added, so a second Init creates none.
		sounds.Init();
		EngineLoop.RunFrame();
		Assert.Equal(before + 9, Object.FindObjectsOfType<AudioSource>().Length);
		sounds.Play(PlayerSounds.Sound.ZoomSlide);
		Assert.Contains(Playing(), s => s.clip.name == "scope_zoom");
		sounds.Stop(PlayerSounds.Sound.ZoomSlide);
		EngineLoop.RunFrame();
		Assert.DoesNotContain(Playing(), s => s.clip.name == "scope_zoom");
		sounds.Play(PlayerSounds.Sound.ZoomSlide);
		Assert.Contains(Playing(), s => s.clip.name == "scope_zoom");
		// Release plus one frame must remove all 9 sources again.
		sounds.Release();
		EngineLoop.RunFrame();
		Assert.Equal(before, Object.FindObjectsOfType<AudioSource>().Length);
	}
}
