/*
 * Stores only the coordinate in InitCoord and switches between the non-empty and empty views
 * depending on whether the base rank-layer update succeeds.
 */
using Zenmetor.AttachMVC;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.ContractKiller3.Model.Players;
using UnityEngine;
using Zenmetor.ContractKiller3.Visual;


namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class WinHexCellVisualStatus : AttackerHexCellVisualStatus
	{
		public LabelLocalization label;
		public GameObject nonEmpty;
		public GameObject empty;

		public override void InitCoord(Coord coords)
		{
			_coord = coords;
		}

		protected override bool UpdateRankLayer() {
			bool success = base.UpdateRankLayer();

			nonEmpty.SetActive(success);
			empty.SetActive(!success);

			// When the update fails, cellNumberLabel is pointed at the label inside the empty
			// view, which is the one shown.
			if (!success) {
				cellNumberLabel = empty.GetComponentInChildren<LabelLocalization>();
			}

			return success;
		}
	}
}
