/*
 * Moves the grid to the first strategy row by calling the view assigned through GridView, which
 * must be set before Do.
 */
namespace DormeMex.commands
{
	using DormeMex.views;
	public class GoToFirstStrategyRowCommand : UIBaseCommand
	{
		private GridView view;
		public GoToFirstStrategyRowCommand( UICommandContext _context )
			: base( UICommandID.GoToFirstStrategyRow, _context )
		{
			m_enabled = true;
		}
		public override void Do()
		{
			view.GoToFirstStrategyRow();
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
