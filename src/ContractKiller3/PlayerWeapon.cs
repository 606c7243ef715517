/*
 * Player guns raise ShotOccured on every Shoot. AmmoWeapon first decrements its ammo, which
 * nothing here keeps from going below zero.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class PlayerWeapon : MonoBehaviour, IWeapon
	{
		public float Accuracy = 1f;

		public event Action ShotOccured;

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Shoot()
		{
			LangUtils.InvokeEvent(ShotOccured);
		}
	}

	public class AmmoWeapon : PlayerWeapon
	{
		public int ammo;

		public override void Shoot()
		{
			ammo--;
			base.Shoot();
		}
	}
}
