/*
 * A clan war player's record, holding only the player's clan rank.
 */
namespace Zenmetor.ContractKiller3.Model.Players
{
	public class ClanWarPlayer
	{
		public ClanMemberState.Rank rank;
	}
}
