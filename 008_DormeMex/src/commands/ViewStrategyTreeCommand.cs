/*
 * Shows the strategy tree window held by the UI environment. The command is enabled on creation.
 */
using System.Windows.Forms;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class ViewStrategyTreeCommand : UIBaseCommand
	{
		public ViewStrategyTreeCommand(UICommandContext _context) : base(UICommandID.ViewStrategyTree, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
			UIEnvironment.TreeWindow.Show();
		}
	}
}
