/*
 * Collapses the node passed to Do. The argument must be a TreeNodeAdv, or the cast throws.
 */
using Aga.Controls.Tree;
namespace DormeMex.commands
{
	public class TreeCollapseAllCommand : UIBaseCommand
	{
		public TreeCollapseAllCommand( UICommandContext _context ) : base( UICommandID.TreeCollapseAll, _context )
		{
			m_enabled = true;
		}

		public override void Do( object _e )
		{
			TreeNodeAdv node = (TreeNodeAdv)_e;
			node.Collapse();
		}
	}
}
