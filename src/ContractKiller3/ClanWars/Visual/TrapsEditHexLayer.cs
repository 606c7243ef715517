/*
 * Fills a trap-editing hex overlay. The player name and its background appear only when a name is
 * given, the background takes the border's colour, and the cell label shows the readable
 * coordinate.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3.ClanWars.Visual {
	public class TrapsEditHexLayer : MonoBehaviour {
		public UISprite   border;
		public UISprite   nameBG;
		public LabelLocalization name;
		public LabelLocalization cellName;

		/// <summary>
		/// Calling Init with nulls in Awake starts the overlay with the name parts hidden.
		/// </summary>
		void Awake() {
			Init(null, null, null);
		}

		public void Init(TrapRef trap, string playerName, Coord coord) {
			bool isPlayerFound = !string.IsNullOrEmpty(playerName);

			nameBG.gameObject.SetActive(isPlayerFound);
			nameBG.color = border.color;
			name.gameObject.SetActive(isPlayerFound);
			name.nonLocalizedText = playerName;
			cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
		}
	}
}
