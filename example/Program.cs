/*
 * Runs the game as a scripted walkthrough. Main builds the level, prints the protagonist's skin,
 * voice set and meshes, then runs five sections in order: operations, clan war widgets, player,
 * throwables and weapon switch. The sections share one level and one protagonist, so the state one
 * section leaves, such as the player's node or current weapon, is where the next one starts. Time
 * only advances when the host calls EngineLoop.RunFrame or RunFrames. Consumable icon messages are
 * heard for the whole run, while plate and weapon change messages are heard only inside the
 * sections that report them.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.AOps.StubOperation;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.ContractKiller3.Model.Players;
using Object = UnityEngine.Object;

// The host's part: lays out the level, starts the game on the engine stand-in, drives what the
// engine and the player would drive, and prints what the game reports.
class Program : MessageConsumableIconShow.ISubscriber, MessageUnitPlatePart.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber
{
	public void OnConsumableIconShow(int slot, CountableItemType type) => Console.WriteLine($"  consumable icon {slot}: {type}");
	public void OnUnitPlatePart(UnitPlate.PlateType part, bool visible, Unit unit) => Console.WriteLine($"  plate {part} of {unit.name}: {(visible ? "on" : "off")}");
	/// <summary>
	/// A null weapon in this message is printed as a change to a consumable.
	/// </summary>
	public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon) => Console.WriteLine($"  change started to {(weapon == null ? "consumable" : weapon.name)}");

	static void Main(string[] args)
	{
		var host = new Program();
		// Subscribing before Level.Start lets icon messages sent while the level starts reach the
		// host.
		GameMessenger.Get<MessageConsumableIconShow>().Subscribe(host);
		Console.WriteLine("== start");
		var level = Level.Start();
		var protagonist = level.player.Protagonist;
		// The skin comes from the inventory that Env.Setup loads. Setup runs inside Level.Start
		// when GameplayController wakes, so this read only works once the level exists.
		Console.WriteLine($"protagonist: {protagonist.name}, skin {Env.play.rules.gameState.Inventory.GetEquippedBodySkin()}, voice {Env.voiceover.voiceSet}");
		foreach (var mesh in protagonist.GetComponentsInChildren<SkinnedMeshRenderer>(true))
			Console.WriteLine($"  mesh {mesh.name}: bones {string.Join(", ", mesh.bones.Select(b => b.name))} under {mesh.transform.parent.name}, materials {string.Join(", ", mesh.sharedMaterials.Select(m => m.name))}");

		// The first command-line argument, if there is one, is the URL for the HTTP check; without
		// it that check is skipped.
		Operations(args.Length > 0 ? args[0] : null);
		Widgets();
		Player(level);
		Throwables(level, host);
		WeaponSwitch(level, host);
	}

	/// <summary>
	/// Pumps frames until the operation finishes or 3000 frames have run, sleeping 2 ms per frame
	/// so that thread-based and timed operations get real time to pass. It returns quietly when it
	/// hits the cap, so callers read isFinished or exception themselves.
	/// </summary>
	static void RunUntil(IOperation operation)
	{
		for (int frame = 0; frame < 3000 && !operation.isFinished; ++frame)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(2);
		}
	}

	/// <summary>
	/// Start calls the base first and then hands Finish to a timed wait, so the action ends when
	/// that wait finishes.
	/// </summary>
	class WaitAction : GameAction
	{
		readonly float _seconds;
		public WaitAction(float seconds) { _seconds = seconds; }
		public override void Start()
		{
			base.Start();
			new WaitForSecondsOperation(_seconds, null).finished += Finish;
		}
	}

	static void Operations(string url)
	{
		Console.WriteLine("== operations");
		Console.WriteLine($"AssertOperation.Check(false, \"no ammo\"): {AssertOperation.Check(false, "no ammo").exception.Message}");
		Console.WriteLine($"AssertOperation.CheckEqual(3, 4): {AssertOperation.CheckEqual(3, 4).exception.Message}");
		var fix = AssertOperation.Check(true);
		Console.WriteLine($"AssertOperation.CheckEqualAndFix(1, 2, fix) returns the fix: {AssertOperation.CheckEqualAndFix(1, 2, () => fix) == fix}");

		// The thread sleeps 20 ms, so RunUntil needs several of its 2 ms frames before the
		// operation can report finished.
		var thread = new ThreadOperation(() => Thread.Sleep(20));
		RunUntil(thread);
		Console.WriteLine($"ThreadOperation finished: {thread.isFinished}, exception: {thread.exception?.Message ?? "none"}");
		// The sum of 1 through 10 is 55, and that is the result printed when the function has run.
		var func = new ThreadFunc<int>(() => Enumerable.Range(1, 10).Sum());
		RunUntil(func);
		Console.WriteLine($"ThreadFunc result: {func.result}; breadcrumbs: {string.Join(", ", Env.crittercism.breadcrumbs)}");

		if (url == null)
			Console.WriteLine("HTTPRequestOperation: no URL given (pass one as the first argument)");
		else
		{
			var request = HTTPRequestOperation.Create(url, "GET");
			RunUntil(request);
			if (request.exception != null)
				Console.WriteLine($"HTTPRequestOperation GET {url} failed: {request.exception.Message}");
			else
				Console.WriteLine($"HTTPRequestOperation GET {url}: {request.result.status}, {request.result.headers["Content-Type"]}, {request.result.getResponseText().Length} characters");
		}

		var wait = new WaitForSecondsOperation(0.5f, null);
		EngineLoop.RunFrames(6);
		Console.WriteLine($"WaitForSecondsOperation(0.5) after 6 frames: progress {wait.progress:F2}");
		RunUntil(wait);
		Console.WriteLine($"  finished: {wait.isFinished}");
		var opened = false;
		// The closure reads the local opened. Setting opened to true after three frames lets the
		// following frame end the wait well before its 10 s limit.
		var condition = new WaitForSecondsWithConditionOperation(10, null, () => opened);
		EngineLoop.RunFrames(3);
		opened = true;
		EngineLoop.RunFrame();
		Console.WriteLine($"WaitForSecondsWithConditionOperation(10) ended by its condition after {condition.progress * 10:F1} s: {condition.isFinished}");

		// Unlike RunUntil, this loop has no frame limit. It counts frames until the accord leaves
		// Running, and the output sets that count beside the 0.1 s and 0.3 s waits.
		var accord = new ActionAccord(new WaitAction(0.1f), new WaitAction(0.3f));
		var frames = 0;
		accord.Start();
		for (; accord.actionState == GameAction.ActionState.Running; ++frames)
			EngineLoop.RunFrame();
		Console.WriteLine($"ActionAccord of 0.1 s and 0.3 s waits: {accord.actionState} after {frames} frames");
	}

	/// <summary>
	/// Instantiates the prefab found under UI/ and returns its component of type T.
	/// </summary>
	static T Widget<T>(string prefab) => Utils.LoadAndInstantiate("UI/" + prefab).GetComponent<T>();

	static void Widgets()
	{
		Console.WriteLine("== clan war widgets");
		var previewCamera = new GameObject("PreviewCamera").AddComponent<Camera>();
		var entrance = new GameObject("Entrance").transform;
		var marker = Widget<MapPreviewEntranceMarker>("MapPreviewEntranceMarker");
		marker.Init(entrance, previewCamera);
		for (int i = 0; i < 2; ++i)
		{
			entrance.position = new Vector3(i * 2, 1, 10);
			EngineLoop.RunFrame();
			Console.WriteLine($"entrance at {entrance.position}: marker at {marker.transform.localPosition}");
		}

		var hex = Widget<MapPreviewHex>("MapPreviewHex");
		foreach (var type in new[] { CellType.Entrance, CellType.Default })
		{
			hex.Init(new ClanWarFieldCellRef { type = type });
			Console.WriteLine($"MapPreviewHex {type}: entranceView {hex.entranceView.activeSelf}, defaultView {hex.defaultView.activeSelf}");
		}

		var icon = Widget<RankIcon>("RankIcon");
		// Enum.GetValues walks Member, Officer and ClanLeader in declaration order, reusing one
		// icon for all three.
		foreach (ClanMemberState.Rank rank in Enum.GetValues(typeof(ClanMemberState.Rank)))
		{
			icon.Init(rank);
			Console.WriteLine($"RankIcon {rank}: {icon.uiSprite.spriteName}");
		}

		var holder = new GameObject("RankHolder").AddComponent<UIWidget>().transform;
		var layers = new RankLayers { memberPrefab = "UI/RankLayerMember", officerPrefab = "UI/RankLayerOfficer", leaderPrefab = "UI/RankLayerLeader" };
		layers.Show(ClanMemberState.Rank.Officer, holder);
		Console.WriteLine($"RankLayers.Show(Officer): {layers.currentLayer.name} under {layers.currentLayer.transform.parent.name}");
		// The offset of 3 is registered, then applied through NGUITools.AdjustDepth, and the
		// printed depths show what ResetDepth leaves afterwards.
		layers.currentLayer.RegisterAdjustedDepth(3);
		NGUITools.AdjustDepth(layers.currentLayer.gameObject, 3);
		layers.currentLayer.ResetDepth();
		Console.WriteLine($"  depths after +3 and ResetDepth: {string.Join(", ", layers.currentLayer.GetComponentsInChildren<UIWidget>().Select(w => w.depth))}");
		layers.Hide();
		EngineLoop.RunFrame();
		Console.WriteLine($"RankLayers.Hide: layers under the holder {holder.childCount}");

		var traps = Widget<TrapsEditHexLayer>("TrapsEditHexLayer");
		Console.WriteLine($"TrapsEditHexLayer after Awake: name shown {traps.name.gameObject.activeSelf}, cell '{traps.cellName.nonLocalizedText}'");
		traps.border.color = new Color(1, 0, 0);
		// CellGuiUtils.ToReadableName reads Coord(2, 4) as C5: column 2 counted from A gives C,
		// and row 4 plus one gives 5.
		traps.Init(null, "Viper", new Coord(2, 4));
		Console.WriteLine($"  Init(Viper, C5): name '{traps.name.nonLocalizedText}' shown {traps.name.gameObject.activeSelf}, background {traps.nameBG.color}, cell '{traps.cellName.nonLocalizedText}'");

		var win = Widget<WinHexCellVisualStatus>("WinHexCellVisualStatus");
		win.InitCoord(new Coord(1, 2));
		// A defender with the ClanLeader rank is set first and then none, so one widget shows both
		// its filled state and its empty state.
		foreach (var defender in new[] { new ClanWarPlayer { rank = ClanMemberState.Rank.ClanLeader }, null })
		{
			win.SetDefender(defender);
			Console.WriteLine($"WinHexCellVisualStatus {(defender == null ? "without defender" : "with a leader")}: nonEmpty {win.nonEmpty.activeSelf}, empty {win.empty.activeSelf}, cell number '{win.cellNumberLabel.nonLocalizedText}' in {win.cellNumberLabel.transform.parent.name}");
		}
	}

	/// <summary>
	/// Lists only marks that are active and bound to a node, each as node name and mark state,
	/// joined by commas. An empty string means no mark is shown.
	/// </summary>
	static string Marks() => string.Join(", ", Object.FindObjectsOfType<PlayerNodeMark>().Where(m => m.Node != null && m.gameObject.activeSelf).Select(m => $"{m.Node.name} {m.State}"));

	static void Player(Level level)
	{
		Console.WriteLine("== player");
		// This explicit cast throws InvalidCastException if the protagonist's first-person
		// behaviour is another type, such as HandsWithWeaponBehaviour.
		var hands = ((FirstPersonBehaviour)level.player.Protagonist.weaponBehaviour.firstPersonBehaviour).Hands;
		// FollowMainCamera copies Camera.main's pose onto the hands, and Level tags this camera
		// MainCamera. Turning it to face +x is therefore what the next frames print as the hands'
		// rotation.
		level.camera.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
		Console.WriteLine("camera turns right");
		for (int i = 0; i < 3; ++i)
		{
			EngineLoop.RunFrame();
			Console.WriteLine($"hands rotation, frame {i + 1}: {hands.HandsGameObject.transform.rotation}");
		}
		Console.WriteLine($"hands light data for {hands.GetComponent<CharacterLightDataCollector>().affectedUnit.name}");

		Console.WriteLine($"marks at {level.player.CurrentNode.name}: {Marks()}");
		// Enemy2 moves from frontline 4 to frontline 3, which NodeC also uses, and a frame runs so
		// the marks can react.
		level.enemies[1].frontline = 3;
		EngineLoop.RunFrame();
		Console.WriteLine($"Enemy2 steps onto frontline 3: {Marks()}");
		level.player.ChangeNode(level.nodes[1]);
		level.nodes[2].blocked = true;
		EngineLoop.RunFrame();
		Console.WriteLine($"moved to {level.player.CurrentNode.name}, NodeC blocked: {Marks()}");
		GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
		Console.WriteLine($"zoomed: marks shown '{Marks()}'");
		GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
		level.player.ChangeNode(level.nodes[0]);
		EngineLoop.RunFrame();

		// Single throws unless exactly one audio source is playing, so this line also checks that
		// the move played one sound.
		Console.WriteLine($"step sound playing: {Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).Single()}");
	}

	static void Throwables(Level level, Program host)
	{
		Console.WriteLine("== throwables");
		var controller = Object.FindObjectsOfType<PlayerUsableWeaponController>().Single();
		var inventory = Env.play.rules.gameState.Inventory;
		// Plate messages are printed only during this section; the host unsubscribes at its end.
		GameMessenger.Get<MessageUnitPlatePart>().Subscribe(host);
		controller.StartUsing(CountableItemType.knife, () => Console.WriteLine("  knife prepared"));
		Console.WriteLine($"knife range {controller.GetCurrentWeaponRange()}; one frame:");
		EngineLoop.RunFrame();
		controller.HideCurrent(() => Console.WriteLine("  knife hidden"));
		controller.StartUsing(CountableItemType.law_rocket, () => Console.WriteLine("  rocket prepared"));
		Console.WriteLine($"rocket range {controller.GetCurrentWeaponRange()}; one frame:");
		EngineLoop.RunFrame();
		controller.Throw(Vector3.forward, level.enemies[0], () => Console.WriteLine("  rocket thrown"));
		// The count is read under law_rocket, the same text CountableItem.id gives for
		// CountableItemType.law_rocket. The indexer throws if the inventory has no such entry.
		Console.WriteLine($"Enemy1 alive: {level.enemies[0].IsAlive}, rockets left: {inventory.items["law_rocket"]}");
		GameMessenger.Get<MessageUnitPlatePart>().Unsubscribe(host);
	}

	static void WeaponSwitch(Level level, Program host)
	{
		Console.WriteLine("== weapon switch");
		var behaviour = level.player.Protagonist.weaponBehaviour;
		var animator = level.player.Protagonist.GetComponent<Animator>();
		var rifle = new GameObject("Rifle").AddComponent<AmmoWeapon>();
		var pistol = new GameObject("Pistol").AddComponent<AmmoWeapon>();
		pistol.ammo = 1;
		behaviour.weaponChangeMomentEvent += (now, old) => Console.WriteLine($"  change moment: {now.gameObject.name}");
		behaviour.weaponChangedEvent += (now, old) => Console.WriteLine($"  weapon changed: {now.gameObject.name}");
		GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(host);

		Console.WriteLine("third person: set rifle");
		behaviour.weapon = rifle;
		behaviour.ChangeToWeapon();
		Console.WriteLine($"  animator action {animator.GetInteger(Animator.StringToHash("action"))}");
		animator.SetTransition("change_weapon_start");
		EngineLoop.RunFrame();
		Console.WriteLine($"  change state started, action {animator.GetInteger(Animator.StringToHash("action"))}");
		// AnimationBehaviour fires a parameter watch once its float goes above zero and then drops
		// the watch. Raising weaponChanged to 1 and running a frame gives any such watch its
		// trigger, and the rifle's parent is printed afterwards.
		animator.SetFloat(Animator.StringToHash("weaponChanged"), 1);
		animator.SetTransition(null);
		EngineLoop.RunFrame();
		Console.WriteLine($"  rifle under {rifle.transform.parent.name}");
		// Each named transition is followed by a cleared one and a frame, so AnimationBehaviour
		// sees each transition tag start and then end.
		animator.SetFloat(Animator.StringToHash("weaponChanged"), 0);
		animator.SetTransition("idle");
		EngineLoop.RunFrame();
		animator.SetTransition(null);
		EngineLoop.RunFrame();

		Console.WriteLine("first person: set pistol");
		behaviour.ReattachWeaponToFirstPerson();
		Console.WriteLine($"  rifle under {rifle.transform.parent.name}");
		behaviour.weapon = pistol;
		GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		Console.WriteLine($"  rifle layer {rifle.gameObject.layer} (Invisible is {LayerMask.NameToLayer("Invisible")})");
		behaviour.FinishAppearingWeaponAnimation();
		pistol.Shoot();
		var hands = ((FirstPersonBehaviour)behaviour.firstPersonBehaviour).Hands;
		// PlayShootAnim plays the clip named after the ShotAnimationType value, so a plain shot is
		// checked as the clip Shot.
		Console.WriteLine($"  shot: hands play Shot {hands.Animation.IsPlaying("Shot")}");
		behaviour.ReattachWeaponToThirdPerson();
		Console.WriteLine($"third person again: pistol under {pistol.transform.parent.name}, view {behaviour.ViewState}");
		behaviour.ChangeToConsumable();
		GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(host);
	}
}
