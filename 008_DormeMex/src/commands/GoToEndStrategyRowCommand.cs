/*
 * Moves the grid to the last strategy row by calling the view assigned through GridView, which
 * must be set before Do.
 */
namespace DormeMex.commands
{
	using DormeMex.views;
	public class GoToEndStrategyRowCommand : UIBaseCommand
	{
		private GridView view;
		public GoToEndStrategyRowCommand( UICommandContext _context )
			: base( UICommandID.GoToEndStrategyRow, _context )
		{
			m_enabled = true;
		}
		public override void Do()
		{
			view.GoToEndStrategyRow();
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
