/*
 * Saves the workspace under a new name. When that succeeds, it disables the plain save command
 * until the next workspace change.
 */
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.Common;
using PMAdapterInterface.commands;

namespace DormeMex.commands
{
	public class SavePortfolioAsCommand : UIBaseCommand
	{
		private UICommandContext context;
		public SavePortfolioAsCommand(UICommandContext _context) : base(UICommandID.SavePortfolioAs, _context)
		{
			context = _context;
			m_enabled = true;
		}

		public override void Do()
		{
			if( context.UIEnvironment.WorkspaceManager.SaveWorkspaceAs() )
			{
				// The cast requires the factory to hold a SavePortfolioCommand under the
				// SavePortfolio ID, or it throws.
				ICommand command = context.UICommandFactory.GetCommand( UICommandID.SavePortfolio );
				( (SavePortfolioCommand)command ).DisableSave();
			}
		}
	}
}
