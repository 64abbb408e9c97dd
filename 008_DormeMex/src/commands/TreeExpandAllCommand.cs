/*
 * Expands the node passed to Do together with all its descendants. Any argument that is not a
 * TreeNodeAdv makes the cast throw.
 */
using Aga.Controls.Tree;
namespace DormeMex.commands
{
	public class TreeExpandAllCommand : UIBaseCommand
	{
		public TreeExpandAllCommand( UICommandContext _context ) : base( UICommandID.TreeExpandAll, _context )
		{
			m_enabled = true;
		}

		public override void Do( object _e )
		{
			TreeNodeAdv node = (TreeNodeAdv)_e;
			node.ExpandAll();
		}
	}
}
