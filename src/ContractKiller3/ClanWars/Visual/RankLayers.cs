/*
 * Swaps a rank-specific UI layer under a parent transform. RankLayers picks the leader, officer or
 * member prefab, removes the previous layer and creates a RankLayerView from the prefab.
 * RankLayerView sums the depth added to it so ResetDepth can subtract exactly that amount.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UINavigation;
using UnityEngine;


namespace Zenmetor.ContractKiller3.ClanWars.Visual {
	public class RankLayerView : UIElement
	{
		public LabelLocalization cellName;

		private int _depthAdjustment;

		public void ResetDepth()
		{
			NGUITools.AdjustDepth(gameObject, -_depthAdjustment);
			_depthAdjustment = 0;
		}

		public void RegisterAdjustedDepth(int value)
		{
			_depthAdjustment += value;
		}

		public override void Remove()
		{
			base.Remove();
		}
	}

	[System.Serializable]
	public class RankLayers {
		public string memberPrefab;
		public string officerPrefab;
		public string leaderPrefab;

		[System.NonSerialized]
		public ClanMemberState.Rank currentRank;

		public RankLayerView currentLayer { get; private set; }

		public void Show(ClanMemberState.Rank rank, Transform parent) {
			// Calling Show again with the same rank keeps the existing layer, so Show(Officer)
			// twice creates only one layer.
			if (currentLayer != null &&rank == currentRank) {
				return;
			}

			currentRank = rank;

			string prefab;
			switch (rank)
			{
				case ClanMemberState.Rank.ClanLeader: prefab = leaderPrefab; break;
				case ClanMemberState.Rank.Officer: prefab = officerPrefab; break;
				// Any rank other than leader or officer uses memberPrefab.
				default: prefab = memberPrefab; break;
			}

			if (currentLayer != null) {
				currentLayer.Remove();
				currentLayer = null;
			}

			// An empty prefab name leaves no layer shown for that rank, because the old layer has
			// already been removed.
			if (string.IsNullOrEmpty(prefab)) {
				return;
			}

			currentLayer = Zenmetor.AttachMVC.UIElement.CreateNGUI<RankLayerView>(prefab, parent);
			UIUtil.ExecuteAll<UIRect>(currentLayer.gameObject, "ParentHasChanged", null);
		}

		public void Hide() {
			if (currentLayer == null) {
				return;
			}

			currentLayer.Remove();

			currentLayer = null;
		}
	}
}
