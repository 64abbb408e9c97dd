/*
 * Sends the delete hotkey to the grid, where it runs the clear-instrument command, but only while
 * the grid is focused.
 */
using DormeMex.views;
using PMAdapterInterface.commands;
namespace DormeMex.commands
{
	public class DeleteByHotkeyCommand : UIBaseCommand
	{
		private GridView gridView;
		private TreeView treeView;
		private readonly UICommandsFactory commands;
		public DeleteByHotkeyCommand( UICommandContext _context ) : base( UICommandID.DeleteByHotkey, _context )
		{
			m_enabled = true;
			this.commands = _context.UICommandFactory;
		}

		public override void Do()
		{
			// This command has no tree branch. If the grid is not focused, or the clear command is
			// disabled, Do does nothing.
			if( gridView.Grid.Focused )
			{
				var command = commands.GetCommand( UICommandID.ClearInstrument );
				if( command.Enabled )
					command.Do();
			}
		}
		public GridView GridView
		{
			set
			{
				gridView = value;
			}
		}
		public TreeView TreeView
		{
			set
			{
				treeView = value;
			}
		}
	}
}
