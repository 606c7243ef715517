/*
 * Sets a UISprite to the icon for a clan member's rank, then resizes, invalidates and re-anchors
 * it.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3.ClanWars.Visual {

	[RequireComponent(typeof(UISprite))]
	public class RankIcon : MonoBehaviour {

		private UISprite _sprite;


		/// <summary>
		/// Fetched on first use, so Init works even if it is called before Awake.
		/// </summary>
		public UISprite uiSprite
		{
			get
			{
				if (_sprite == null)
				{
					_sprite = GetComponent<UISprite>();
				}

				return _sprite;
			}
		}


		public void Init(ClanMemberState.Rank rank) {
			// A rank other than the three listed leaves spriteName null, and that value is passed
			// on as is.
			string spriteName = null;
			switch (rank) {
				case ClanMemberState.Rank.ClanLeader:
					spriteName = "cell_rang_icon_leader";
					break;
				case ClanMemberState.Rank.Member:
					spriteName = "cell_rang_icon_member";
					break;
				case ClanMemberState.Rank.Officer :
					spriteName = "cell_rang_icon_officer";
					break;
			}

			uiSprite.SetSpriteAndResize(spriteName);
			uiSprite.Invalidate(true);
			uiSprite.ResetAnchors();
		}

		void Awake()
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<UISprite>();
			}
		}
	}
}
