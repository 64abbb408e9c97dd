/*
 * Shows the grid window held by the UI environment. The command is enabled on creation and takes
 * no argument.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class ViewSymbolListCommand : UIBaseCommand
	{
		public ViewSymbolListCommand(UICommandContext _context) : base(UICommandID.ViewSymbolList, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
			UIEnvironment.GridWindow.Show();
		}
	}
}
