/*
 * Makes a UI marker follow an entrance transform as seen through the map preview camera, using the
 * required FollowTransform component. Deactivation resets the follower.
 */
using Zenmetor.UINavigation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	[RequireComponent(typeof(FollowTransform))] 
	public class MapPreviewEntranceMarker : NGUIElement
	{
		private FollowTransform _follow;

		public void Init(Transform entranceTransform, Camera mapPreviewCamera)
		{
			// Looked up on first Init, so Init works without relying on another callback.
			if (_follow == null)
			{
				_follow = gameObject.GetComponent<FollowTransform>();
			}

			_follow.target = entranceTransform;
			_follow.targetCamera = mapPreviewCamera;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			if (_follow != null)
			{
				_follow.Reset();
			}
		}
	}
}
