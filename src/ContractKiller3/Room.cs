/*
 * A room builds its unit list and a frontline counter over that list in Awake, so both properties
 * are null until Awake has run. The counter reads the shared list live.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class Room : MonoBehaviour
	{
		public List<CountableItemType> consumables = new List<CountableItemType>();
		public UnitController UnitController { get; private set; }
		public FrontlineController FrontlineController { get; private set; }

		private void Awake()
		{
			UnitController = new UnitController();
			FrontlineController = new FrontlineController(UnitController);
		}

		public IEnumerable<CountableItemType> GetAvailableConsumables()
		{
			return consumables;
		}
	}

	public class UnitController
	{
		public readonly List<Unit> Units = new List<Unit>();
	}

	public class FrontlineController
	{
		private readonly UnitController _units;

		public FrontlineController(UnitController units)
		{
			_units = units;
		}

		public int EnemiesCountOnFrontline(int frontline)
		{
			// Counts units with health above zero whose frontline equals the argument. An empty
			// list gives 0.
			return _units.Units.Count(unit => unit.IsAlive && unit.frontline == frontline);
		}
	}
}
