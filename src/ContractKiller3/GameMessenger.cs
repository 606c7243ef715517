/*
 * A typed publish-and-subscribe hub. GameMessenger.Get hands out one shared instance per message
 * class, created on first request. Each message class pairs a subscriber interface with a Send
 * that calls it on every subscriber. Senders and receivers share only the message type, so a
 * subscriber must be registered on the Get instance before Send to hear it.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public static class GameMessenger
	{
		private static readonly Dictionary<Type, object> _messages = new Dictionary<Type, object>();

		/// <summary>
		/// Instances live in a static dictionary for the whole run, so subscriptions outlast the
		/// objects that made them until those objects unsubscribe.
		/// </summary>
		public static T Get<T>() where T : new()
		{
			object message;
			if (!_messages.TryGetValue(typeof(T), out message))
				_messages[typeof(T)] = message = new T();
			return (T)message;
		}
	}

	public class Message<TSubscriber>
	{
		private readonly List<TSubscriber> _subscribers = new List<TSubscriber>();

		public void Subscribe(TSubscriber subscriber)
		{
			// A second subscription is ignored, so one subscriber is never called twice for one
			// Send.
			if (!_subscribers.Contains(subscriber))
				_subscribers.Add(subscriber);
		}

		public void Unsubscribe(TSubscriber subscriber)
		{
			_subscribers.Remove(subscriber);
		}

		protected void Notify(Action<TSubscriber> call)
		{
			// Notify calls a copy of the list, so subscribers may subscribe or unsubscribe during
			// a notification. Subscribers added then are first called on the next Send, and an
			// exception from one subscriber stops the rest.
			foreach (var subscriber in _subscribers.ToArray())
				call(subscriber);
		}
	}

	public class MessagePlayerNodeChangeStarted : Message<MessagePlayerNodeChangeStarted.ISubscriber>
	{
		public interface ISubscriber { void OnPlayerNodeChangeStarted(PlayerNode targetNode); }
		public void Send(PlayerNode targetNode) { Notify(s => s.OnPlayerNodeChangeStarted(targetNode)); }
	}

	public class MessagePlayerNodeChangeFinished : Message<MessagePlayerNodeChangeFinished.ISubscriber>
	{
		public interface ISubscriber { void OnPlayerNodeChangeFinished(PlayerNode targetNode); }
		public void Send(PlayerNode targetNode) { Notify(s => s.OnPlayerNodeChangeFinished(targetNode)); }
	}

	public class MessageHUDState : Message<MessageHUDState.ISubscriber>
	{
		public interface ISubscriber { void OnHUDStateChanged(HUDState state); }
		public void Send(HUDState state) { Notify(s => s.OnHUDStateChanged(state)); }
	}

	public class MessagePlayerChangedRoom : Message<MessagePlayerChangedRoom.ISubscriber>
	{
		public interface ISubscriber { void OnPlayerChangedRoom(Room newRoom); }
		public void Send(Room newRoom) { Notify(s => s.OnPlayerChangedRoom(newRoom)); }
	}

	public class MessageUnitPlatePart : Message<MessageUnitPlatePart.ISubscriber>
	{
		public interface ISubscriber { void OnUnitPlatePart(UnitPlate.PlateType part, bool visible, Unit unit); }
		public void Send(UnitPlate.PlateType part, bool visible, Unit unit) { Notify(s => s.OnUnitPlatePart(part, visible, unit)); }
	}

	public class MessageConsumableIconShow : Message<MessageConsumableIconShow.ISubscriber>
	{
		public interface ISubscriber { void OnConsumableIconShow(int slot, CountableItemType type); }
		public void Send(int slot, CountableItemType type) { Notify(s => s.OnConsumableIconShow(slot, type)); }
	}

	public class MessageConsumableIconHide : Message<MessageConsumableIconHide.ISubscriber>
	{
		public interface ISubscriber { void OnConsumableIconHide(int slot); }
		public void Send(int slot) { Notify(s => s.OnConsumableIconHide(slot)); }
	}

	public class MessageAccuracyDataSetChanged : Message<MessageAccuracyDataSetChanged.ISubscriber>
	{
		public interface ISubscriber { void OnAccuracyDataSetChanged(float accuracy); }
		public void Send(float accuracy) { Notify(s => s.OnAccuracyDataSetChanged(accuracy)); }
	}

	public class MessagePlayerWeaponSwitchMomentOccured : Message<MessagePlayerWeaponSwitchMomentOccured.ISubscriber>
	{
		/// <summary>
		/// Send carries no data; subscribers only learn that the moment occurred.
		/// </summary>
		public interface ISubscriber { void OnPlayerWeaponSwitchMomentOccured(); }
		public void Send() { Notify(s => s.OnPlayerWeaponSwitchMomentOccured()); }
	}

	public class MessagePlayerWeaponChangeStarted : Message<MessagePlayerWeaponChangeStarted.ISubscriber>
	{
		public interface ISubscriber { void OnPlayerWeaponChangeStarted(PlayerWeapon weapon); }
		public void Send(PlayerWeapon weapon) { Notify(s => s.OnPlayerWeaponChangeStarted(weapon)); }
	}
}
