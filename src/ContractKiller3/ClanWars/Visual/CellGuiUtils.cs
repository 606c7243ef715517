/*
 * Turns a cell coordinate into a label made of a column letter and a 1-based row, so (2, 4) gives
 * C5; a null coordinate gives an empty string.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public static class CellGuiUtils
	{
		public static string ToReadableName(Coord coord)
		{
			return coord == null ? string.Empty : (char)('A' + coord.x) + (coord.y + 1).ToString();
		}
	}
}
