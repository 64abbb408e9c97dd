/*
 * Sends the copy hotkey to whichever view holds focus: the grid's copy-to-clipboard command when
 * the grid is focused, and the tree otherwise.
 */
using DormeMex.views;
namespace DormeMex.commands
{
	public class CopyByHotkeyCommand : UIBaseCommand
	{
		private GridView gridView;
		private TreeView treeView;
		private readonly UICommandsFactory commands;
		public CopyByHotkeyCommand( UICommandContext _context ) : base( UICommandID.CopyByHotkey, _context )
		{
			m_enabled = true;
			this.commands = _context.UICommandFactory;

		}

		public override void Do()
		{
			// Both views must be set before Do. If the grid is focused but its copy command is
			// disabled, nothing is copied, and the tree is not used either.
			if( gridView.Grid.Focused )
			{
				var command = commands.GetCommand( UICommandID.CopyGridSymbolsToClipboard );
				if( command.Enabled )
					command.Do();
			}
			else
				treeView.NodeCopy();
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
