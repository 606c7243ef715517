/*
 * Shows a clan-war hex cell. The defender's rank chooses a visual layer, and the cell's readable
 * coordinate name is written into that layer's label.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.Players;

namespace Zenmetor.ContractKiller3.Visual
{
	public class AttackerHexCellVisualStatus : MonoBehaviour
	{
		public RankLayers rankLayers;
		public LabelLocalization cellNumberLabel;

		protected Coord _coord;
		private ClanWarPlayer _defender;

		public virtual void InitCoord(Coord coords)
		{
			_coord = coords;
			UpdateCellNumber();
		}

		public void SetDefender(ClanWarPlayer defender)
		{
			_defender = defender;
			UpdateRankLayer();
			UpdateCellNumber();
		}

		protected virtual bool UpdateRankLayer()
		{
			if (_defender == null)
			{
				rankLayers.Hide();
				return false;
			}
			rankLayers.Show(_defender.rank, transform);
			// Switching layers swaps the label, which is why SetDefender writes the cell number
			// again afterwards.
			cellNumberLabel = rankLayers.currentLayer.cellName;
			return true;
		}

		private void UpdateCellNumber()
		{
			if (cellNumberLabel != null)
				cellNumberLabel.nonLocalizedText = CellGuiUtils.ToReadableName(_coord);
		}
	}
}
