/*
 * Asks the workspace manager to create a workspace in New mode. LoadPortfolioCommand differs only
 * by passing Load, so both share one creation routine.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class NewPortfolioCommand : UIBaseCommand
	{
		private UICommandContext context;
		public NewPortfolioCommand(UICommandContext _context) : base(UICommandID.NewPortfolio, _context)
		{
			context = _context;
			m_enabled = true;
		}

		public override void Do()
		{
			context.UIEnvironment.WorkspaceManager.CreateWorkspace( WspCreateType.New );
		}
	}
}
