/*
 * Selects all symbols of a strategy in the grid through the view assigned by GridView. That view
 * must be set before Do runs.
 */
namespace DormeMex.commands
{
	using DormeMex.views;
	public class GridSelectAllStrategySymbolsCommand : UIBaseCommand
	{
		private GridView view;
		public GridSelectAllStrategySymbolsCommand( UICommandContext _context )
			: base( UICommandID.GridSelectAllStrategySymbols, _context )
		{
			m_enabled = true;
		}
		public override void Do()
		{
			view.SelelectAllStrategySymbols();
		}
		public GridView GridView
		{
			set
			{
				view = value;
			}
		}
	}
}
