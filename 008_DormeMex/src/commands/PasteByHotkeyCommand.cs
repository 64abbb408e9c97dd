/*
 * Sends the paste hotkey to whichever view holds focus: the grid's paste-from-clipboard command
 * when the grid is focused, and the tree otherwise.
 */
using DormeMex.views;
namespace DormeMex.commands
{
	public class PasteByHotkeyCommand : UIBaseCommand
	{
		private GridView gridView;
		private TreeView treeView;
		private readonly UICommandsFactory commands;

		public PasteByHotkeyCommand( UICommandContext _context ) : base( UICommandID.PasteByHotkey, _context )
		{
			m_enabled = true;
			this.commands = _context.UICommandFactory;

		}

		public override void Do()
		{
			// Both views must be set before Do. If the grid is focused but its paste command is
			// disabled, nothing is pasted, and the tree is not used either.
			if( gridView.Grid.Focused )
			{
				var command = commands.GetCommand( UICommandID.PasteGridSymbolsFromClipboard );
				if( command.Enabled )
					command.Do();
			}
			else
				treeView.NodePaste();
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
