/*
 * Small components for character objects. One records which unit its lighting data belongs to. The
 * other two switch on a shader keyword, REAL_LIGHT or TRANSPARENCY, on every listed material when
 * Init is called, and nothing here turns the keyword off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CharacterLightDataCollector : MonoBehaviour
	{
		public Unit affectedUnit { get; private set; }

		public void SetAffectedUnit(Unit unit)
		{
			affectedUnit = unit;
		}
	}

	public class CharacterRealLightSetup : MonoBehaviour
	{
		public List<Material> RealLightsMaterials = new List<Material>();

		public void Init()
		{
			foreach (var material in RealLightsMaterials)
				material.EnableKeyword("REAL_LIGHT");
		}
	}

	public class TransparencyController : MonoBehaviour
	{
		public List<Material> Materials = new List<Material>();

		public void Init()
		{
			foreach (var material in Materials)
				material.EnableKeyword("TRANSPARENCY");
		}
	}
}
