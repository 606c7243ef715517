/*
 * Follows weapon use through the messages the player code sends. The test instance subscribes to
 * icon, unit plate and weapon change messages and writes each into log as a short string. Take
 * returns and clears what arrived since the last check. The tests cover throwables set by the
 * room, the animator-driven third-person switch, the first-person switch and which shots play hand
 * animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Object = UnityEngine.Object;

public class WeaponTests : SceneTest, MessageConsumableIconShow.ISubscriber, MessageConsumableIconHide.ISubscriber,
	MessageUnitPlatePart.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber
{
	readonly List<string> log = new List<string>();

	/// <summary>
	/// xUnit builds one instance per test, so each test subscribes here and Dispose unsubscribes
	/// before base cleanup, keeping the shared messenger from calling a finished test.
	/// </summary>
	public WeaponTests()
	{
		GameMessenger.Get<MessageConsumableIconShow>().Subscribe(this);
		GameMessenger.Get<MessageConsumableIconHide>().Subscribe(this);
		GameMessenger.Get<MessageUnitPlatePart>().Subscribe(this);
		GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
	}

	public override void Dispose()
	{
		GameMessenger.Get<MessageConsumableIconShow>().Unsubscribe(this);
		GameMessenger.Get<MessageConsumableIconHide>().Unsubscribe(this);
		GameMessenger.Get<MessageUnitPlatePart>().Unsubscribe(this);
		GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
		base.Dispose();
	}

	public void OnConsumableIconShow(int slot, CountableItemType type) => log.Add($"show {slot} {type}");
	public void OnConsumableIconHide(int slot) => log.Add($"hide {slot}");
	public void OnUnitPlatePart(UnitPlate.PlateType part, bool visible, Unit unit) => log.Add($"{unit.name} {visible}");
	/// <summary>
	/// A null weapon is how a switch to a consumable arrives.
	/// </summary>
	public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon) => log.Add($"change to {(weapon == null ? "consumable" : weapon.name)}");

	List<string> Take()
	{
		var taken = log.ToList();
		log.Clear();
		return taken;
	}

	[Fact]
	public void ThrowablesShowIconsMarkTargetsAndConsumeOnThrow()
	{
		var level = Level.Start();
		// Start clears both icon slots twice before showing the two consumables.
		Assert.Equal(new[] { "hide 0", "hide 1", "hide 0", "hide 1", "show 0 sticky_grenade", "show 1 knife" }, Take());
		var controller = Object.FindObjectsOfType<PlayerUsableWeaponController>().Single();
		Assert.False(Object.FindObjectsOfType<BallisticTrajectory>().Single().IsActive());

		controller.StartUsing(CountableItemType.knife, () => log.Add("prepared"));
		// The knife reaches 8, so enemy 0 moved to z 7 is in range. The next frame shows the
		// Enemy1 plate and keeps Enemy2 hidden, after the prepare callback.
		Assert.Equal(8, controller.GetCurrentWeaponRange());
		level.enemies[0].transform.position = new Vector3(0, 0, 7);
		EngineLoop.RunFrame();
		Assert.Equal(new[] { "prepared", "Enemy1 True", "Enemy2 False" }, Take());
		controller.HideCurrent(() => log.Add("hidden"));
		// HideCurrent runs its callback before hiding both plates and leaves no current weapon.
		Assert.Equal(new[] { "hidden", "Enemy1 False", "Enemy2 False" }, Take());
		Assert.Null(controller.GetCurrentWeapon());

		controller.StartUsing(CountableItemType.sticky_grenade, null);
		Assert.IsType<StickyGrenadeWeapon>(controller.GetCurrentWeapon());
		controller.Throw(Vector3.forward, level.enemies[0], () => log.Add("thrown"));
		Assert.False(level.enemies[0].IsAlive);
		Assert.Equal(2, Env.play.rules.gameState.Inventory.items["sticky_grenade"]);
		Assert.Equal(new[] { "thrown", "Enemy1 False", "Enemy2 False" }, Take());
		controller.StartUsing(CountableItemType.law_rocket, null);
		EngineLoop.RunFrame();
		// With enemy 0 dead, the rocket marks only Enemy2 and turns the trajectory on.
		Assert.Equal(new[] { "Enemy1 False", "Enemy2 True" }, Take());
		Assert.True(Object.FindObjectsOfType<BallisticTrajectory>().Single().IsActive());

		var other = new GameObject("Other").AddComponent<Room>();
		other.consumables.Add(CountableItemType.law_rocket);
		// Setting a new room hides the plates and clears both icon slots. It then shows only that
		// room's rocket in slot 0, with no frame run.
		level.player.Protagonist.roomBehaviour.CurrentRoom = other;
		Assert.Equal(new[] { "Enemy1 False", "Enemy2 False", "hide 0", "hide 1", "show 0 law_rocket" }, Take());
	}

	static readonly int WeaponChanged = Animator.StringToHash("weaponChanged");

	[Fact]
	public void ThirdPersonSwitchRunsThroughTheAnimator()
	{
		var protagonist = Level.Start().player.Protagonist;
		log.Clear();
		var behaviour = protagonist.weaponBehaviour;
		var animator = protagonist.GetComponent<Animator>();
		var rifle = new GameObject("Rifle").AddComponent<AmmoWeapon>();
		behaviour.weaponChangeMomentEvent += (now, old) => log.Add($"moment {now.gameObject.name}");
		behaviour.weaponChangedEvent += (now, old) => log.Add($"changed {now.gameObject.name}");
		behaviour.weapon = rifle;
		behaviour.ChangeToWeapon();
		// ChangeToWeapon sets base layer action 2, and entering change_weapon_start resets it to
		// 0. weaponChanged at 1 parents the rifle to weaponHandPos, and change_weapon_end
		// completes the switch with three log entries.
		Assert.Equal(2, protagonist.animationBehaviour.BaseLayerAction);
		animator.SetTransition("change_weapon_start");
		EngineLoop.RunFrame();
		Assert.Equal(0, protagonist.animationBehaviour.BaseLayerAction);
		animator.SetFloat(WeaponChanged, 1);
		animator.SetTransition(null);
		EngineLoop.RunFrame();
		Assert.Equal("weaponHandPos", rifle.transform.parent.name);
		animator.SetTransition("change_weapon_end");
		EngineLoop.RunFrame();
		animator.SetTransition(null);
		EngineLoop.RunFrames(2);
		Assert.Equal(new[] { "change to Rifle", "moment Rifle", "changed Rifle" }, Take());

		var pistol = new GameObject("Pistol").AddComponent<AmmoWeapon>();
		behaviour.weapon = pistol;
		// Aborting leaves the pistol unparented. InstantChangeWeapon then attaches it at once and
		// fires moment and changed, but sends no change-started message.
		behaviour.AbortWeaponChange();
		EngineLoop.RunFrame();
		Assert.Null(pistol.transform.parent);
		behaviour.InstantChangeWeapon();
		Assert.Equal("weaponHandPos", pistol.transform.parent.name);
		Assert.Equal(new[] { "moment Pistol", "changed Pistol" }, Take());
	}

	[Fact]
	public void FirstPersonSwitchRunsThroughTheMessageAndAppearingAnimation()
	{
		var protagonist = Level.Start().player.Protagonist;
		log.Clear();
		var behaviour = protagonist.weaponBehaviour;
		var hands = ((FirstPersonBehaviour)behaviour.firstPersonBehaviour).Hands;
		var rifle = new GameObject("Rifle").AddComponent<AmmoWeapon>();
		var pistol = new GameObject("Pistol").AddComponent<AmmoWeapon>();
		behaviour.weaponChangedEvent += (now, old) => log.Add($"changed {now.gameObject.name} from {old.gameObject.name}");
		behaviour.weapon = rifle;
		behaviour.ReattachWeaponToFirstPerson();
		Assert.Same(hands.WeaponMountTransform, rifle.transform.parent);
		Assert.Equal(LayerMask.NameToLayer("Ally"), rifle.gameObject.layer);

		behaviour.weapon = pistol;
		behaviour.FinishAppearingWeaponAnimation();
		// The switch moment message moves the rifle to the Invisible layer, and across three
		// FinishAppearingWeaponAnimation calls the changed event fires once.
		GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		Assert.Equal(LayerMask.NameToLayer("Invisible"), rifle.gameObject.layer);
		behaviour.FinishAppearingWeaponAnimation();
		behaviour.FinishAppearingWeaponAnimation();
		Assert.Equal(new[] { "changed Pistol from Rifle" }, Take());

		pistol.Shoot();
		Assert.True(hands.Animation.IsPlaying("Shot"));
		hands.Animation.Play("Idle");
		// Only the current weapon's shot plays Shot on the hands. After reattaching to third
		// person, even its shots leave the hands on Idle.
		rifle.Shoot();
		Assert.True(hands.Animation.IsPlaying("Idle"));
		behaviour.ReattachWeaponToThirdPerson();
		Assert.Equal(PlayerWeaponBehaviour.WeaponViewState.ThirdPerson, behaviour.ViewState);
		Assert.Equal("weaponHandPos", pistol.transform.parent.name);
		hands.Animation.Play("Idle");
		pistol.Shoot();
		Assert.True(hands.Animation.IsPlaying("Idle"));

		behaviour.ChangeToConsumable();
		Assert.Equal(new[] { "change to consumable" }, Take());
	}

	[Fact]
	public void SyncPvpShotsPlayReloadOnTheLastRound()
	{
		PrototypeGame.Mission.IsSyncPVP = true;
		var behaviour = Level.Start().player.Protagonist.weaponBehaviour;
		var animation = ((HandsWithWeaponBehaviour)behaviour.firstPersonBehaviour).Hands.HandsSkeletonRoot.gameObject.animation;
		var rifle = new GameObject("Rifle").AddComponent<AmmoWeapon>();
		// With 2 rounds the first shot plays ShotAndBolt and the second, the last round, plays
		// ShotAndReload.
		rifle.ammo = 2;
		behaviour.weapon = rifle;
		rifle.Shoot();
		Assert.True(animation.IsPlaying("ShotAndBolt"));
		rifle.Shoot();
		Assert.True(animation.IsPlaying("ShotAndReload"));
	}
}
