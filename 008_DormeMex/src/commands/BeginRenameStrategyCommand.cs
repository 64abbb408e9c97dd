/*
 * Starts in-place editing of a strategy name in the tree text box that is assigned through the
 * Editor setter.
 */
using DormeMex.Controls;
namespace DormeMex.commands
{
	public class BeginRenameStrategyCommand : UIBaseCommand
	{
		private PortfolioNodeTextBox editor;

		public BeginRenameStrategyCommand( UICommandContext _context ) : base( UICommandID.BeginRenameStrategy, _context )
		{
			m_enabled = true;
		}
		public PortfolioNodeTextBox Editor
		{
			set
			{
				editor = value;
			}
		}
		public override void Do( object _e )
		{
			// Editor must be set before Do runs, and the argument is ignored.
			editor.BeginEdit();
		}
	}
}
