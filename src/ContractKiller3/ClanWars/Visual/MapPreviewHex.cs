/*
 * Shows the entrance view for entrance cells and the default view for every other cell type,
 * keeping exactly one of the two active.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.UINavigation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class MapPreviewHex : NGUIElement
	{
		public GameObject entranceView;
		public GameObject defaultView;

		public void Init(ClanWarFieldCellRef cell)
		{
			var isEntrance = (cell.type == CellType.Entrance);
			entranceView.SetActive(isEntrance);
			defaultView.SetActive(!isEntrance);
		}
	}
}
