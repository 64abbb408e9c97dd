/*
 * Shows the portfolio settings window held by the UI environment. The command is enabled on
 * creation and takes no argument.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class ViewPortfolioSettingsCommand : UIBaseCommand
	{
		public ViewPortfolioSettingsCommand(UICommandContext _context) : base(UICommandID.ViewPortfolioSettings, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
			UIEnvironment.PortfolioSettingsWindow.Show();
		}
	}
}
