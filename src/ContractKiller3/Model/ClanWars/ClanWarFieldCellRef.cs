/*
 * A clan war field cell's reference data, holding its cell type.
 */
namespace Zenmetor.ContractKiller3.Model.ClanWars
{
	public enum CellType
	{
		Default,
		Entrance
	}

	public class ClanWarFieldCellRef : Ref
	{
		public CellType type;
	}
}
