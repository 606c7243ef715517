/*
 * The HUD's display modes, sent through MessageHUDState.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public enum HUDState
	{
		Normal,
		Zoomed,
		ZoomedSyncPvP,
		FinalSequence
	}
}
