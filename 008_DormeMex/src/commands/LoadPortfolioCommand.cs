/*
 * Asks the workspace manager to create a workspace in Load mode. NewPortfolioCommand differs only
 * by passing New, so both share one creation routine.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class LoadPortfolioCommand : UIBaseCommand
	{
		private UICommandContext context;
		public LoadPortfolioCommand(UICommandContext _context) : base(UICommandID.LoadPortfolio, _context)
		{
			context = _context;
			m_enabled = true;
		}

		public override void Do()
		{
			context.UIEnvironment.WorkspaceManager.CreateWorkspace( WspCreateType.Load );
		}
	}
}
