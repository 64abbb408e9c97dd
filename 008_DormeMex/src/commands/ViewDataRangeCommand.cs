/*
 * Shows the data range window held by the UI environment. The command is enabled on creation and
 * takes no argument.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class ViewDataRangeCommand : UIBaseCommand
	{
		public ViewDataRangeCommand(UICommandContext _context) : base(UICommandID.ViewDataRange, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
			UIEnvironment.DataRangeWindow.Show();
		}
	}
}
