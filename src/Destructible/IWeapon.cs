/*
 * Weapons expose their GameObject, which a MonoBehaviour's inherited property satisfies.
 */
using UnityEngine;

namespace Zenmetor.Destructible
{
	public interface IWeapon
	{
		GameObject gameObject { get; }
	}
}
